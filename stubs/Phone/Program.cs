// Stand-in for the phone: starts the app as Android would and reads one command a line from standard input.
using System;

namespace Phone
{
    public static class Program
    {
        public static int Main()
        {
            var home = Environment.GetEnvironmentVariable("ELDADOR_HOME");
            using (var phone = new Phone(String.IsNullOrEmpty(home) ? null : home))
            {
                phone.Said += Console.WriteLine;
                Console.Write(phone.Start());
                Console.WriteLine(Phone.Help);
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    if (line.Trim() == "quit")
                        break;
                    Console.Write(phone.Execute(line));
                }
            }
            return 0;
        }
    }
}
