// Stand-in for the phone's owner: starts the app's launcher on the Android stand-in, then reads one
// command a line from stdin and prints the top window after each:
//   tap ID [N] | type ID TEXT | back | date YYYY-MM-DD | time HH:MM | wait SECONDS | show
using System;
using System.Globalization;

using Android.Host;

namespace Device
{
    public static class Program
    {
        public static int Main()
        {
            Phone phone = Phone.Start(typeof(PELDERIX.Mobile.Resource).Assembly);
            Console.Write(phone.Screen());
            string line;
            while (!phone.IsClosed && (line = Console.ReadLine()) != null)
            {
                string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                    continue;
                try
                {
                    Run(phone, words);
                }
                catch (HostException e)
                {
                    Console.WriteLine("? " + e.Message);
                }
                catch (InvalidOperationException e) when (e.InnerException != null)
                {
                    Console.WriteLine("The app has crashed: " + e.InnerException);
                    return 1;
                }
                catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
                {
                    Console.WriteLine("? tap ID [N] | type ID TEXT | back | date YYYY-MM-DD | time HH:MM | wait SECONDS | show");
                }
                Console.Write(phone.Screen());
            }
            phone.Dispose();
            return 0;
        }

        static void Run(Phone phone, string[] words)
        {
            switch (words[0])
            {
                case "tap":
                    phone.Tap(words[1], words.Length > 2 ? int.Parse(words[2]) : 1);
                    break;
                case "type":
                    phone.Type(words[1], words.Length > 2 ? words[2] : "");
                    break;
                case "back":
                    phone.Back();
                    break;
                case "date":
                    phone.SetDate(DateTime.ParseExact(words[1], "yyyy-MM-dd", CultureInfo.InvariantCulture));
                    break;
                case "time":
                    TimeSpan time = TimeSpan.ParseExact(words[1], @"hh\:mm", CultureInfo.InvariantCulture);
                    phone.SetTime(time.Hours, time.Minutes);
                    break;
                case "wait":
                    phone.Wait(double.Parse(words[1], CultureInfo.InvariantCulture));
                    break;
                case "show":
                    break;
                default:
                    throw new FormatException();
            }
        }
    }
}
