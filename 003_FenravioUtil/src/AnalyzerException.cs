/*
 * Exception type that only carries a message, handed unchanged to Exception.
 */
using System;

namespace Fenravio.Util
{
    public class AnalyzerException : Exception
    {
        public AnalyzerException(string msg)
            : base(msg)
        {

        }
    }
}
