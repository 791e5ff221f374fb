/*
 * Switches the current thread's culture, optionally with a given calendar, and puts the earlier
 * culture back on dispose, so it belongs in a using block on one thread.
 */
using System;
using System.Globalization;
using System.Threading;

namespace Obtato.Seikyu.BizLogic.ElvevioEnvironment
{
    public class ThreadCultureContext : IDisposable
    {
        private CultureInfo _PreviousCulture;

        public ThreadCultureContext(string name, Calendar calender = null)
        {
            _PreviousCulture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo(name);
            if (calender != null)
            {
                // The calendar must be valid for the new culture, or this assignment throws.
                Thread.CurrentThread.CurrentCulture.DateTimeFormat.Calendar = calender;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // This acts on whichever thread calls Dispose.
            Thread.CurrentThread.CurrentCulture = _PreviousCulture;
        }
    }
}
