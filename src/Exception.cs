using System;

// Custom exception class that allows to send the exception type and stack trace
namespace FeatureTrack.AI
{
    public class Exception : System.Exception
    {
        private string _stackTrace;

        public Exception(string type, string stackTrace)
        {
            _stackTrace = stackTrace;
            Type = type;
        }

        public string Type { get; set; }

        /// <summary>
        /// Returns the stack text given to the constructor, not the frames where this was thrown.
        /// </summary>
        public override string StackTrace
        {
            get { return _stackTrace; }
        }
    }
}
