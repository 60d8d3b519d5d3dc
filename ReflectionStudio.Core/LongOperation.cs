using System;
using System.Windows;
using System.Windows.Input;

namespace ReflectionStudio.Core.Helpers
{
    /// <summary>
    /// Shows the wait cursor while a job runs and restores the cursor on Dispose.
    /// </summary>
    public class LongOperation : IDisposable
    {
        private Cursor previous;

        public LongOperation(FrameworkElement element, string message)
        {
            this.previous = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
        }

        public void Dispose()
        {
            Mouse.OverrideCursor = this.previous;
        }
    }
}
