/*
 * Static helpers that cut path and file names at their last slash, backslash or dot.
 */
using System;


namespace Fenravio.Util
{
    public class AuxFiles
    {
        public static string GetPartAfterSlash(string foldername)
        {
            // With no '/' the index is -1, so the whole string is returned; the backslash version
            // behaves the same way.
            int i = foldername.LastIndexOf("/");
            string subfolder = foldername.Substring(i + 1, foldername.Length - i - 1);
            return subfolder;
        }

        public static string GetPartAfterBackSlash(string foldername)
        {
            int i = foldername.LastIndexOf("\\");
            string subfolder = foldername.Substring(i + 1, foldername.Length - i - 1);
            return subfolder;
        }

        public static string GetPartBeforeSlash(string foldername)
        {
            // Cuts at the last backslash and keeps the text before it. With no backslash,
            // Substring(0, -1) throws, and FilenameWithoutExtension does the same when there is no
            // dot.
            int i = foldername.LastIndexOf("\\");
            string subfolder = foldername.Substring(0, i);
            return subfolder;
        }
        
        public static string FilenameWithoutExtension(string Filename)
        {
            int i = Filename.LastIndexOf(".");
            string filenameLight = Filename.Substring(0, i);
            return filenameLight;
        }

        public static string Extension(string Filename)
        {
            // Without a dot, the whole name is returned in lowercase.
            int i = Filename.LastIndexOf(".");
            string ext = Filename.Substring(i + 1, Filename.Length - i - 1);
            return ext.ToLower();
        }

    }
}
