// Stand-in for the MelonLoader mod loader, which can't be had here: its logger, writing each
// message as a line on the console.
using System;

namespace MelonLoader
{
    public static class MelonLogger
    {
        public static void Msg(object message)
        {
            Console.WriteLine(message);
        }

        public class Instance
        {
            public void Msg(object message)
            {
                MelonLogger.Msg(message);
            }
        }
    }
}
