/*
 * Updates or rolls back MultiTerminal from a console menu. It writes its own version to
 * updversion.ini, closes MultiTerminal.exe with taskkill, and exits with code 10 unless that
 * version matches the server's updateversion.txt. It then shows the server and local versions.
 * Installing backs up the executable and version.ini before downloading replacements. Rolling back
 * restores those backups only when both exist. One WebClient fetches every download from a base
 * URL taken from MULTITERMINAL_UPDATE_SERVER or a default.
 */
using System;
using System.IO;
using System.Net;
using System.Diagnostics;
using System.Threading;

namespace update
{
class Program
{
	static void Main(string[] args)
	{
		string thisupdversion = "1.0.0";
		// The file is written just before it is read back, so the check against updateversion.txt
		// compares this constant exactly, trailing whitespace included.
		File.WriteAllText("updversion.ini", thisupdversion);
		string version = File.ReadAllText("version.ini");
		string updversion = File.ReadAllText("updversion.ini");
		// File names are appended directly, so the base URL must end with a slash.
		string server = Environment.GetEnvironmentVariable("MULTITERMINAL_UPDATE_SERVER") ?? "https://updates.example/MultiTerminalUpdater/main/";
		WebClient web = new WebClient();
		Console.Title = "Центр обновлений MultiPlayer";
		Console.WriteLine("Завершение MultiTerminal...");
		Process.Start("cmd.exe", "/C taskkill /im MultiTerminal.exe");
        if (updversion != web.DownloadString(server + "updateversion.txt"))
        {
			Console.WriteLine("Ошибка, код 10, Старая версия обновлятора!");
			Thread.Sleep(2000);
			Environment.Exit(10);
        }
		Console.Clear();
		Console.WriteLine("Версия MultiTerminal на сервере: " + web.DownloadString(server + "version.txt"));
        Console.WriteLine("Ваша версия MultiTerminal: " + version);
        
		Console.WriteLine("Добро пожаловать в Центр обновлений MultiPlayer!");
		Console.WriteLine("Выберите действие: ");
		Console.WriteLine("1. Установка обновлений");
        Console.WriteLine("2. Удаление обновлений");
        switch (Console.ReadLine())
		{
			case "1":
				{
					Console.Clear();
					// A substring test, so local "1.0" counts as current when the server text is
					// "1.0.1".
					if (web.DownloadString(server + "version.txt").Contains(version))
					{
						Console.WriteLine("У вас уже установлены все последнии обновления!");
					}
                    else
					{
						// Overwriting replaces any earlier backup, so only one rollback step is
						// kept.
						File.Move("MultiTerminal.exe", "MultiTerminal.exe.bak", true);
						web.DownloadFile(server + "MultiTerminal.exe", "MultiTerminal.exe");
						File.Move("version.ini", "version.ini.bak.old", true);
						web.DownloadFile(server + "version.ini", "version.ini");
						Console.WriteLine("Обновления установлены!");
						Console.WriteLine("Нажмите любую кнопку для выхода...");
						Console.ReadKey();
						Environment.Exit(0);
					}
					break;
                }
			case "2":
                {
					Console.Clear();
					Console.WriteLine("ВНИМАНИЕ! Поддержка версий 0.2.2- прекращена! Теперь будет невозможно откатится на прошлые версии посли обновления!");
					Console.WriteLine("Напишите \"pardon\" что бы отменить последующие действия, или же нажмите \"Enter\" что бы продолжить откат");
					// Any input other than "pardon" continues to the rollback, not only an empty
					// line.
					switch (Console.ReadLine())
					{
						case "pardon":
							{
								Environment.Exit(5);
								break;
							}
						case "":
                            {
								break;
                            }
                     }
					Console.WriteLine("Удаляем обновление...");
					// Both backups are required so the executable and version.ini are restored
					// together.
					if (File.Exists("MultiTerminal.exe.bak") && File.Exists("version.ini.bak.old"))
                    {
						File.Delete("MultiTerminal.exe");
						File.Move("MultiTerminal.exe.bak", "MultiTerminal.exe");
						File.Delete("version.ini");
						File.Move("version.ini.bak.old", "version.ini");
						Console.WriteLine("Текущее обновление удалено!");
						Console.WriteLine("Нажмите любую кнопку для выхода...");
						Console.ReadKey();
						Environment.Exit(0);
					}
                    else
                    {
						Console.WriteLine("На вашем компьютере нету новых обновлений");
						Console.WriteLine("Нажмите любую кнопку для выхода...");
						Console.ReadKey();
						Environment.Exit(0);
					}
					break;
                }
                default:
                {
					Console.ForegroundColor = ConsoleColor.Red;
					Console.WriteLine("Неизвестный символ. Выходим из программы...");
					Thread.Sleep(5000);
					Environment.Exit(0);
					break;
				}
		}
	}
}
}
