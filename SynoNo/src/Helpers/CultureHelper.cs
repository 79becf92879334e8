/*
 * Lazily builds the en-NZ culture on the first call and returns that same cached instance on every
 * later call.
 */
using System.Globalization;

namespace SynoNo.Helpers
{
    public static class CultureHelper
    {
        private static CultureInfo _cultureInfoNz;

        public static CultureInfo Nz()
        {
            return _cultureInfoNz ?? (_cultureInfoNz = new CultureInfo("en-NZ"));
        }
    }
}
