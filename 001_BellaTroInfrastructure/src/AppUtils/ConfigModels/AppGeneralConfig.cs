/*
 * General application settings. Most properties come from appSettings keys
 * "AppGeneral.<property>", while the constructor fills two read-only values itself: the directory
 * holding the executing assembly and the default database connection string. Int and bool
 * properties must be present and must parse, string properties may be null, and the two lists come
 * from '|'-separated values.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Reflection;

namespace BellaTro.Infrastructure.AppUtils.ConfigModels
{
    public class AppGeneralConfig
    {
        private readonly string _assemblyDirectory;
        private readonly string _defaultDbConnectionString;

        public AppGeneralConfig()
        {
            // CodeBase is a file URI, so its path is taken out and unescaped, turning "%20" back
            // into a space, before the directory part is kept.
            var codeBase = Assembly.GetExecutingAssembly().CodeBase;
            var uri = new UriBuilder(codeBase);
            var path = Uri.UnescapeDataString(uri.Path);
            _assemblyDirectory = Path.GetDirectoryName(path);

            // If the connection-string entry is missing, the indexer yields null, reading it
            // throws, and config loading stops.
            _defaultDbConnectionString = ConfigurationManager.ConnectionStrings["DefaultDbConnectionString"].ConnectionString;
        }

        public string FilesDir { get; set; }

        public int CreationDateXLSXFileIndex { get; set; }
        
        public int CreationDateXLSMFileIndex { get; set; }

        public int CreationDateXLSFileIndex { get; set; }

        public int CreationDateXLSBFileIndex { get; set; }

        public string XLSXExtension { get; set; }

        public string XLSExtension { get; set; }

        public string XLSMExtension { get; set; }

        public string XLSBExtension { get; set; }

        public string GemboxLicenseKey { get; set; }

        public int LongRunningSPTimeout { get; set; }

        public int ExcelReportPersistenceDuration { get; set; }

        public string InternationalizedFilenameFormat { get; set; }

        public string RefactoringSuggestionResourceRootFilename { get; set; }

        public IList<string> ValidFileExtensions { get; set; }
        
        public IList<string> ConvertableFileExtensions { get; set; }

        public string PredefinedCategoriesInfo { get; set; }

        public bool DeleteConvertedFiles { get; set; }

        public string AssemblyDirectory { get { return _assemblyDirectory; } }

        public string DefaultDbConnectionString { get { return _defaultDbConnectionString; } }

        public string LicensePublicKey { get; set; }
    }
}
