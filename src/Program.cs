/*
 * Rewrites every Markdown file in the working directory into out/<name>/<name>.md, replacing
 * asset-folder prefixes in its text with ".", then copies each *.assets folder's files into
 * out/<folder name without .assets>/. Main does the text pass first and then calls CopyImg, so
 * images arrive after the documents are written. The relative links work only when an asset
 * folder's name, minus ".assets", matches a document's file name.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace MarkDownTools
{
    class Program
    {
        static void Main(string[] args)
        {
            // 获取当前目录
            string currentDirectory = Directory.GetCurrentDirectory();
            // Only the top-level directory is searched; Markdown files in subfolders are not
            // processed.
            string[] mdFiles = Directory.GetFiles(currentDirectory, "*.md");
            string outputFolder = Path.Combine(currentDirectory, "out");
            if (!Directory.Exists(outputFolder)) Directory.CreateDirectory(outputFolder);
            foreach (var mdFile in mdFiles)
            {
                // Each document gets its own subfolder named after its stem, so notes.md is
                // written to out/notes/notes.md.
                string documentFolder = Path.Combine(outputFolder, Path.GetFileNameWithoutExtension(mdFile));
                if (!Directory.Exists(documentFolder))
                {
                    Directory.CreateDirectory(documentFolder);
                }
                string outputFile = Path.Combine(documentFolder, Path.GetFileName(mdFile));
                Console.WriteLine("处理文件: " + mdFile);
                string content = File.ReadAllText(mdFile);

                // Regex 匹配模式和替换
                string pattern = @"\d{4}-\d{2}-\d{2}\.assets|" + Regex.Escape(Path.GetFileNameWithoutExtension(mdFile)) + @"\.assets";
                // Links like "2023-01-05.assets/pic.png" or, in notes.md, "notes.assets/pic.png"
                // become "./pic.png", which only resolves
                // because CopyImg puts the images in the same subfolder as the rewritten document.
                string newString = @".";

                // 执行替换
                string newContent = Regex.Replace(content, pattern, newString);

                // 保存更新后的内容到一个新的 .md 文件
                File.WriteAllText(outputFile, newContent);
            }
            Console.WriteLine("处理markdown完成！");
            CopyImg();
        }

        private static void CopyImg()
        {
            // 获取当前目录
            string currentDirectory = Directory.GetCurrentDirectory();
            // Only the top-level directory is searched for *.assets folders.
            string[] mdFilesAssets = Directory.GetDirectories(currentDirectory, "*.assets");
            string outputFolder = Path.Combine(currentDirectory, "out");
            if (!Directory.Exists(outputFolder)) Directory.CreateDirectory(outputFolder);
            foreach (var assets in mdFilesAssets)
            {
                string filename = Path.GetFileName(assets);
                Console.WriteLine("正在移动文件夹: " + filename);
                // Replace removes every ".assets" occurrence, so "notes.assets" becomes "notes",
                // the same folder Main created for notes.md.
                filename = filename.Replace(".assets", "");
                // Only files directly inside the asset folder are copied; nested folders are
                // skipped.
                string[] files = Directory.GetFiles(assets);
                foreach (var img in files)
                {
                    string imgname = Path.GetFileName(img);
                    string assetsPath = Path.Combine(outputFolder, filename, imgname);
                    Directory.CreateDirectory(Path.Combine(outputFolder, filename));
                    // Overwrite is true so that rerunning the tool replaces earlier copies instead
                    // of throwing.
                    File.Copy(img, assetsPath, true);
                }
            }
            Console.WriteLine("移动image完成！");
            // Waits for Enter before the program exits.
            Console.ReadLine();
        }
    }
}
