using System;

namespace IXVEVO.Vision.Utils.Logging
{
    public interface ILogger
    {
        void Dbg3(int code, string message);

        void Error(int code, string message);
    }

    /// <summary>
    /// Writes one line a call to Console.Error, taken at each call: the level, the logger's name
    /// with its number, the code and the message.
    /// </summary>
    public class LoggerEngine : ILogger
    {
        private readonly string name;
        private readonly int number;

        public LoggerEngine(string name, int number)
        {
            this.name = name;
            this.number = number;
        }

        public void Dbg3(int code, string message)
        {
            Write("DBG3", code, message);
        }

        public void Error(int code, string message)
        {
            Write("ERROR", code, message);
        }

        private void Write(string level, int code, string message)
        {
            Console.Error.WriteLine("{0} {1}[{2}] {3}: {4}", level, name, number, code, message);
        }
    }
}
