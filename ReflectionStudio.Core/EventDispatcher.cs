using System;

namespace ReflectionStudio.Core.Events
{
    public enum StatusEventType
    {
        Executing,
        Executed
    }

    /// <summary>
    /// Reports the status line of a running job where Tracer reports its errors.
    /// </summary>
    public class EventDispatcher
    {
        public static readonly EventDispatcher Instance = new EventDispatcher();

        public void RaiseStatus(string message, StatusEventType type)
        {
            Console.Error.WriteLine(type + ": " + message);
        }
    }
}
