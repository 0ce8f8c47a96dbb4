// The DroidHost's start: `dotnet run --project stubs/DroidHost -- --api URL [--home DIR]`;
// DIR is the device's folder (default ~/.droidhost): a new folder is a new device.
// It starts the app, prints its screen, then reads driver commands from standard input.
using System;
using System.Linq;
using Xamarin.Essentials;

namespace DroidHost
{
    public static class Program
    {
        const string Help = "commands: tap TEXT | type PLACEHOLDER = TEXT | switch N on|off | select ROW | back | answer accept|cancel | notify ID | notifications | offline | online | sleep | resume | wait SECONDS | screen | quit";

        public static int Main(string[] args)
        {
            string Option(string name) => args.SkipWhile(a => a != name).Skip(1).FirstOrDefault();
            var api = Option("--api") ?? "http://127.0.0.1:5080/api";
            var home = Option("--home") ?? System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".droidhost");
            var phone = Phone.Start(api, home);
            Console.Write(phone.Screen());

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var command = line.Trim();
                if (command.Length == 0 || command.StartsWith("#"))
                    continue;
                var verb = command.Split(' ')[0];
                var rest = command.Substring(verb.Length).Trim();
                Console.WriteLine($"> {command}");
                try
                {
                    switch (verb)
                    {
                        case "tap": phone.Tap(rest); break;
                        case "type": phone.Type(rest.Split('=')[0].Trim(), rest.Substring(rest.IndexOf('=') + 1).Trim()); break;
                        case "switch": phone.Toggle(int.Parse(rest.Split(' ')[0]), rest.EndsWith("on")); break;
                        case "select": phone.Select(rest); break;
                        case "back": phone.Back(); break;
                        case "answer": phone.AnswerNextAlert(rest == "accept"); continue;
                        case "notify": phone.TapNotification(int.Parse(rest)); break;
                        case "notifications":
                            foreach (var n in phone.Notifications.Scheduled.Values)
                                Console.WriteLine($"#{n.Id} {n.Time:dd.MM HH:mm}{(n.RepeatDaily ? " daily" : "")}: {n.Message}");
                            continue;
                        case "offline": Connectivity.SwitchOffline(true); continue;
                        case "online": Connectivity.SwitchOffline(false); continue;
                        case "sleep": phone.Sleep(); break;
                        case "resume": phone.Resume(); break;
                        case "wait": System.Threading.Thread.Sleep(TimeSpan.FromSeconds(double.Parse(rest))); continue;
                        case "screen": break;
                        case "quit": return 0;
                        default: Console.WriteLine(Help); continue;
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"[host] {ex.GetBaseException().Message}");
                }
                Console.Write(phone.Screen());
            }
            return 0;
        }
    }
}
