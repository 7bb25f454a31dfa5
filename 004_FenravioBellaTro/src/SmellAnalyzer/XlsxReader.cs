/*
 * Reads the zip container of an xlsx workbook. UnzipFile extracts entries into a folder, skipping
 * any whose path resolves outside it; GetExternalFiles opens each relationship part under
 * xl/externalLinks/_rels, derives an integer key from its file name and passes the extracted
 * stream to AddtoExternalReferences, which adds Target attribute values to the shared dictionary.
 */
using Ionic.Zip;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Fenravio.BellaTro.SmellAnalyzer
{
    class XlsxReader
    {
        public static void UnzipFile(string zipFileName, string targetDirectory)
        {
            using (ZipFile zip = ZipFile.Read(zipFileName))
            {
                foreach (ZipEntry entry in zip)
                {
                    // Entries whose resolved path leaves the target directory are skipped
                    // silently; the rest overwrite existing files.
                    if (!IsInsideDirectory(targetDirectory, entry.FileName))
                        continue;
                    entry.Extract(targetDirectory, ExtractExistingFileAction.OverwriteSilently);
                }
            }
        }

        private static bool IsInsideDirectory(string baseDirectory, string entryName)
        {
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(baseDirectory) ? "." : baseDirectory);
            // The trailing separator keeps a sibling such as C:\out2 from passing the prefix test
            // against C:\out.
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                basePath += Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(Path.Combine(basePath, entryName));
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        public static Dictionary<int, string> GetExternalFiles(string zipFileName)
        {
            Dictionary<int, string> externalFiles = new Dictionary<int, string>();
            using (ZipFile zip = ZipFile.Read(zipFileName))
            {
                foreach (var entry in zip.SelectEntries("*.xml.rels", "xl/externalLinks/_rels"))
                    using (var ms = new MemoryStream())
                    {
                        entry.Extract(ms);
                        string fileName = Path.GetFileNameWithoutExtension(entry.FileName);
                        // Drops the first 12 characters of the name before its first dot and
                        // parses the rest as a 16-bit key; a nonnumeric remainder throws.
                        short intLabel = Int16.Parse(fileName.Substring(0, fileName.IndexOf('.')).Remove(0,12));
                        externalFiles = AddtoExternalReferences(ms, intLabel, externalFiles);
                    }
            }

            return externalFiles;
        }

        public static Dictionary<int, string> AddtoExternalReferences(Stream input, int key, Dictionary<int, string> externalRefs)
        {
            input.Position = 0;

            using (XmlTextReader reader = new XmlTextReader(input))
            {
                reader.DtdProcessing = DtdProcessing.Ignore;
                reader.XmlResolver = null;
                reader.MoveToContent();

                // MoveToContent leaves the reader on the root, so the first Read moves past it and
                // only nested elements add entries, each under the same key; Add throws on a
                // repeated key.
                while (reader.Read())
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        string refenrece= "";
                        while (reader.MoveToNextAttribute())
                        {
                            if(reader.Name == "Target")
                            {
                                refenrece= reader.Value;
                            }
                        }

                        externalRefs.Add(key, refenrece);
                    }
            }

            return externalRefs;
        }
    }
}
