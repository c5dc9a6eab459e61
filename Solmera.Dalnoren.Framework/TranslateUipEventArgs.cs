/*
 * Carries a locale string, unchecked and possibly null, to handlers.
 */
using System;

namespace Solmera.Dalnoren.Framework
{
    public class TranslateUipEventArgs : EventArgs
    {
        public TranslateUipEventArgs(string locale)
        {
            Locale = locale;
        }
       
        public string Locale { get; }
    }
}
