using System;

using PcTimer;

namespace Example
{
    // A client PC's session with a code: Example.exe <database file> <code> <whole minutes used>
    static class Program
    {
        static void Main(string[] args)
        {
            // Datasource appends its password segment straight after the path, so it ends with ';'.
            string path = args[0] + ";";
            Password pass = new Password(path);

            if (!pass.Login(args[1]))
                Console.WriteLine("Refused.");
            else if (pass.IsAdmin)
                Console.WriteLine("Admin.");
            else
            {
                Console.WriteLine("Time left: " + pass.RemainingTime);

                Usage usage = new Usage(path);
                usage.Login(pass.Id, pass.RemainingTime);

                string timeLeft = new Utility().ComputeTimeUsed(pass.RemainingTime, args[2] + ":00");
                pass.SetTime(pass.Id, timeLeft);
                usage.Logout(pass.Id, timeLeft);
                pass.Logout(pass.Id);

                Console.WriteLine("Time left: " + usage.RemainingTime(pass.Id));
            }

            pass.Disconnect();
        }
    }
}
