// Stand-in for the phone: starts the app, prints each screen and reads one touch a line.
using System;

namespace PhoneHost
{
    public static class Program
    {
        public static void Main()
        {
            var phone = new Phone();
            phone.Start();
            Console.WriteLine(phone.Screen());
            string line;
            while (phone.IsRunning && (line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0) continue;
                Console.WriteLine("> " + line);
                try
                {
                    phone.Touch(line);
                }
                catch (Exception e)
                {
                    Console.WriteLine("! " + e.Message);
                }
                if (phone.IsRunning) Console.WriteLine(phone.Screen());
            }
            if (phone.IsRunning) phone.Touch("quit");
        }
    }
}
