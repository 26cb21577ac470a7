using Commonlib;
using Microsoft.Win32;
using ZalraRo.Windows;
using SetUp;
using SetUp.Models;
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;

namespace ZalraRo
{
	public class App : Application
	{
		private bool _contentLoaded;

		public static string ExeNameInter = "";

		public static string NewExeNameInter = "";

		public App()
		{
			base.Startup += new StartupEventHandler(this.App_Startup);
		}

		private void App_Startup(object sender, StartupEventArgs e)
		{
			ConstDefine.IsEnabledWindowCorner = false;
			Current.Resources.MergedDictionaries.Clear();
			Application.Current.Resources.MergedDictionaries.Add((ResourceDictionary)Application.LoadComponent(new Uri(string.Concat("/PcConnectSetUp;component/Source/Styles/", SystemInfoes.GetCurrentLanguageForPic(), ".xaml"), UriKind.Relative)));
			Application.Current.Resources.MergedDictionaries.Add((ResourceDictionary)Application.LoadComponent(new Uri("/PcConnectSetUp;component/Source/Styles/SystemStyles.xaml", UriKind.Relative)));
			try
			{
				LanguageMethod.InitLanguageFile();
				Thread.Sleep(1000);
			}
			catch
			{
			}
			ConstDefine.IsBradaviaPC = SetupVerCheckHelper.IsBradaviaPC();
			try
			{
				if (e.Args == null || e.Args.Length == 0)
				{
					(new MainWindow()).Show();
				}
				else if ("/S".Equals(e.Args[0], StringComparison.InvariantCultureIgnoreCase))
				{
					this.SetUpProgress2();
				}
				else if ("/lan".Equals(e.Args[0], StringComparison.InvariantCultureIgnoreCase))
				{
					SystemInfoes.CurrentLanguageName = e.Args[1];
					(new MainWindow()).Show();
				}
				else if ("/update".Equals(e.Args[0], StringComparison.InvariantCultureIgnoreCase))
				{
					ConstDefine.IsUpdate = true;
					(new MainWindow()).DoInstallStart();
				}
				else
				{
					(new MainWindow()).Show();
				}
			}
			catch (Exception exception)
			{
				System.Environment.Exit(1);
			}
		}

		public void SetUpProgress2()
		{
			string setupAddress = "C:\\Program Files (x86)";
			if (!Directory.Exists(setupAddress))
			{
				Directory.CreateDirectory(setupAddress);
			}
			setupAddress = string.Concat("C:\\Program Files (x86)\\", ConstDefine.ExeName);
			string version = SetUpWindow.GetVersion();
			string[] strArrays = version.Split(new char[] { '.' });
			Version newVersion = new Version(Convert.ToInt32(strArrays[0]), Convert.ToInt32(strArrays[1]), Convert.ToInt32(strArrays[2]), Convert.ToInt32(strArrays[3]));
			RegDomain domain = RegDomain.LocalMachine;
			string subKey = string.Concat("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\", ConstDefine.ExeName, "\\");
			Register register = new Register();
			register.SubKey = subKey;
			register.Domain = domain;
			string dataAddress;
			if (register.ReadRegeditKey("DisplayVersion") != null)
			{
				string oldVersionText = register.ReadRegeditKey("DisplayVersion").ToString();
				string[] oldVersionParts = oldVersionText.Split(new char[] { '.' });
				Version oldVersion = new Version(Convert.ToInt32(oldVersionParts[0]), Convert.ToInt32(oldVersionParts[1]), Convert.ToInt32(oldVersionParts[2]), Convert.ToInt32(oldVersionParts[3]));
				try
				{
					string installLocation = register.ReadRegeditKey("InstallLocation").ToString();
					if (!string.IsNullOrEmpty(installLocation))
					{
						setupAddress = installLocation;
						if (setupAddress.EndsWith("\\"))
						{
							setupAddress = setupAddress.Substring(0, setupAddress.LastIndexOf("\\"));
						}
					}
					if (!installLocation.EndsWith("\\"))
					{
						installLocation = string.Concat(installLocation, "\\");
					}
					if (System.IO.File.Exists(string.Concat(installLocation, "PCConnectShellEx.dll")))
					{
						ConstDefine.UninstallShell(string.Concat(installLocation, "PCConnectShellEx.dll"));
					}
					if (System.IO.File.Exists(string.Concat(installLocation, "PCConnectShellEx2.dll")))
					{
						try
						{
							System.IO.File.Delete(string.Concat(installLocation, "PCConnectShellEx2.dll"));
						}
						catch
						{
							ConstDefine.executeCmd(" /f /im explorer.exe", "taskkill");
							Thread.Sleep(500);
							try
							{
								System.IO.File.Delete(string.Concat(installLocation, "PCConnectShellEx2.dll"));
							}
							catch
							{
							}
							try
							{
								Process process = new Process()
								{
									StartInfo = { FileName = "explorer.exe", UseShellExecute = false, RedirectStandardInput = false, RedirectStandardOutput = false, CreateNoWindow = false }
								};
								process.Start();
							}
							catch
							{
								ConstDefine.executeCmd("", "explorer.exe");
							}
						}
					}
					string ticks = DateTime.Now.Ticks.ToString();
					try
					{
						System.IO.File.Move(string.Concat(installLocation, "PCConnectShellEx.dll"), string.Concat(installLocation, "PCConnectShellEx", ticks, ".dll"));
					}
					catch
					{
					}
					ConstDefine.MoveFileEx(string.Concat(installLocation, "PCConnectShellEx", ticks, ".dll"), null, 4);
				}
				catch
				{
				}
			}
			ConstDefine.KillProcess("oafservice");
			ConstDefine.KillProcess("pantaConnService");
			ConstDefine.KillProcess("AsmQos");
			ConstDefine.KillProcess("DragIconWindow");
			ConstDefine.KillProcess("DragFileProcessHelper");
			ConstDefine.KillProcess("PC Connect");
			ConstDefine.KillProcess("PCConnectService");
			ConstDefine.KillProcess("DragMaskHelper");
			ConstDefine.KillProcess("Ant");
			ConstDefine.KillProcess("dsf");
			ConstDefine.KillProcess("owork");
			ConstDefine.KillProcess("onetService");
			dataAddress = string.Concat(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "\\", ConstDefine.ExeName);
			this.ProgressBar(setupAddress, dataAddress);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		public void InitializeComponent()
		{
			if (!this._contentLoaded)
			{
				this._contentLoaded = true;
				Application.LoadComponent(this, new Uri("/PcConnectSetUp;component/app.xaml", UriKind.Relative));
			}
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[STAThread]
		public static void Main()
		{
			App app = new App();
			app.InitializeComponent();
			app.Run();
		}

		private void ProgressBar(string SetupAddress, string DataAddress)
		{
			App.ExeNameInter = LANBETECMethod.GetLanguageText("ExeName");
			if (string.IsNullOrEmpty(App.ExeNameInter))
			{
				App.ExeNameInter = ConstDefine.ChinessExeName;
			}
			App.NewExeNameInter = LANBETECMethod.GetLanguageText("ExeName_NEW");
			if (string.IsNullOrEmpty(App.NewExeNameInter))
			{
				App.NewExeNameInter = ConstDefine.ChinessExeName;
			}
			try
			{
				if (!Directory.Exists(SetupAddress))
				{
					Directory.CreateDirectory(SetupAddress);
				}
				Thread thread = new Thread(() => {
					Thread.Sleep(1000);
					string environmentVariable = Environment.GetEnvironmentVariable("TEMP");
					string str = string.Concat(environmentVariable, "\\lanbetec", DateTime.Now.ToString("yyyyMMddHHmmss"), ".zip");
					try
					{
						if (System.IO.File.Exists(str))
						{
							System.IO.File.Delete(str);
						}
					}
					catch
					{
					}
					bool flag = false;
					bool flag1 = false;
					int num = 0;
					flag = SetUpWindow.ReleaseFile(str);
					while (!flag)
					{
						if (num > 3)
						{
							break;
						}
						num++;
						Thread.Sleep(2000);
						flag = SetUpWindow.ReleaseFile(str);
					}
					Thread.Sleep(1000);
					num = 0;
					flag1 = SetUp.ZipArchive.UnZip2(str, SetupAddress, new Action<int, int>(this.callback));
					while (!flag1)
					{
						if (num > 3)
						{
							break;
						}
						num++;
						Thread.Sleep(2000);
						flag1 = SetUp.ZipArchive.UnZip2(str, SetupAddress, new Action<int, int>(this.callback));
					}
					if (flag & flag1)
					{
						Thread thread1 = new Thread(() => {
							try
							{
								string str1 = string.Concat(SetupAddress, "\\PIE\\PieComponent.INF");
								SetupVerCheckHelper.executeCmd(string.Concat("pnputil /add-driver \"", str1, "\" /install"), "cmd.exe", true);
								str1 = string.Concat(SetupAddress, "\\PIE\\PieExtension.INF");
								SetupVerCheckHelper.executeCmd(string.Concat("pnputil /add-driver \"", str1, "\" /install"), "cmd.exe", true);
							}
							catch
							{
							}
						});
						thread1.IsBackground = true;
						thread1.Start();
						Thread thread2 = new Thread(() => {
							string str5 = string.Concat(SetupAddress, "\\TaskStart.exe");
							SetUpWindow.executeCmd(string.Concat(new string[] { "shortcut \"", App.NewExeNameInter, "\" \"", SetupAddress, "\"" }), str5);
							SetUpWindow.executeCmd(string.Concat("\"", SetupAddress, "\\PC Connect.exe\""), str5);
							SetUpWindow.executeCmd(string.Concat(new string[] { "quicklanuch \"", App.NewExeNameInter, "\" \"", SetupAddress, "\"" }), str5);
							string str1 = string.Concat(SetupAddress, "\\Servicetask.exe");
							SetUpWindow.executeCmd(string.Concat("\"", SetupAddress, "\\PCConnectService.exe\""), str1);
							SetUpWindow.SHChangeNotify(134217728, 0, IntPtr.Zero, IntPtr.Zero);
						});
						thread2.Name = "cmdThread";
						thread2.IsBackground = true;
						thread2.Start();
						Thread thread3 = new Thread(() => {
							try
							{
								FireWall4App.DeleteRule("Lanbetec_Main_App");
								FireWall4App.DeleteRule("Lanbetec_Main_App");
							}
							catch
							{
							}
							try
							{
								FireWall4App.CreateUDPInRule(string.Concat(SetupAddress, "\\PC Connect.exe"), "Lanbetec_Main_App");
							}
							catch
							{
							}
							try
							{
								FireWall4App.CreateTCPInRule(string.Concat(SetupAddress, "\\PC Connect.exe"), "Lanbetec_Main_App");
							}
							catch
							{
							}
							try
							{
								FireWall4App.DeleteRule("Lanbetec_pantaConn_Service");
								FireWall4App.DeleteRule("Lanbetec_pantaConn_Service");
							}
							catch
							{
							}
							try
							{
								FireWall4App.CreateUDPInRule(string.Concat(SetupAddress, "\\service\\pantaConnService.exe"), "Lanbetec_pantaConn_Service");
							}
							catch
							{
							}
							try
							{
								FireWall4App.CreateTCPInRule(string.Concat(SetupAddress, "\\service\\pantaConnService.exe"), "Lanbetec_pantaConn_Service");
							}
							catch
							{
							}
						});
						thread3.IsBackground = true;
						thread3.Start();
						try
						{
							Register register = new Register()
							{
								SubKey = string.Concat("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\", ConstDefine.ExeName, "\\"),
								Domain = RegDomain.LocalMachine
							};
							string uninstallSubKey = register.SubKey;
							RegDomain domain = register.Domain;
							register.SubKey = uninstallSubKey;
							register.Domain = domain;
							register.CreateSubKey(uninstallSubKey, domain);
							register.WriteRegeditKey("DisplayName", App.NewExeNameInter);
							register.WriteRegeditKey("DisplayVersion", SetUpWindow.GetVersion());
							register.WriteRegeditKey("DisplayIcon", string.Concat(SetupAddress, "\\PC Connect.exe"));
							register.WriteRegeditKey("InstallLocation", string.Concat(SetupAddress, "\\"));
							register.WriteRegeditKey("UninstallString", string.Concat(SetupAddress, "\\Uninstall.exe"));
							register.WriteRegeditKey("Publisher", "");
							if (!ConstDefine.IsBradaviaPC)
							{
								string logPath = "C:\\Logs";
								register.WriteRegeditKey("debug", 1);
								register.WriteRegeditKey("logpath", logPath);
								register.WriteRegeditKey("release", 1);
							}
							else
							{
								register.WriteRegeditKey("release", 1);
								string str1 = "C:\\Logs";
								register.WriteRegeditKey("debug", 1);
								register.WriteRegeditKey("logpath", str1);
							}
							try
							{
								register.WriteRegeditKey("InstallLanguageCode", string.Concat("0X", SystemInfoes.GetUserDefaultUILanguageCode().ToString("X")));
							}
							catch
							{
							}
							try
							{
								register.WriteRegeditKey("InstallLanguage", SystemInfoes.GetCurrentLanguage());
							}
							catch
							{
							}
							try
							{
								register.WriteRegeditKey("IsRM", (ConstDefine.IsBradaviaPC ? "1" : "0"));
							}
							catch
							{
							}
						}
						catch (Exception exception)
						{
						}
						try
						{
							Register register1 = new Register()
							{
								SubKey = string.Concat("SOFTWARE\\", ConstDefine.ExeName, "\\"),
								Domain = RegDomain.CurrentUser
							};
							string str2 = register1.SubKey;
							RegDomain domain1 = register1.Domain;
							register1.SubKey = str2;
							register1.Domain = domain1;
							register1.CreateSubKey(str2, domain1);
							register1.WriteRegeditKey("DataFileName", DataAddress);
							register1.WriteRegeditKey("IgnoreVersion", "");
							if (!ConstDefine.IsBradaviaPC)
							{
								register1.WriteRegeditKey("DisableAutoBoot", "0");
							}
							else
							{
								register1.WriteRegeditKey("DisableAutoBoot", "1");
							}
						}
						catch (Exception exception1)
						{
						}
						Thread thread4 = new Thread(() => {
							try
							{
								if (!System.IO.Directory.Exists(DataAddress))
								{
									System.IO.Directory.CreateDirectory(DataAddress);
								}
								string command = string.Concat("\"", DataAddress, "\" /grant *", System.Security.Principal.WindowsIdentity.GetCurrent().User.Value, ":(OI)(CI)M");
								SetUpWindow.executeCmd(command, "icacls.exe");
							}
							catch
							{
							}
						});
						thread4.IsBackground = true;
						thread4.Start();
						thread4 = new Thread(() => {
							try
							{
								string setupAddress = SetupAddress;
								if (!setupAddress.EndsWith("\\"))
								{
									setupAddress = string.Concat(setupAddress, "\\");
								}
								if (System.IO.File.Exists(string.Concat(setupAddress, "PCConnectShellEx.dll")))
								{
									ConstDefine.InstallShell(string.Concat(setupAddress, "PCConnectShellEx.dll"));
								}
							}
							catch
							{
							}
						});
						thread4.IsBackground = true;
						thread4.Start();
						try
						{
							if (System.IO.File.Exists(str))
							{
								System.IO.File.Delete(str);
							}
						}
						catch
						{
						}
						try
						{
							SysEnvironment.SetSysEnvironment("SDL_AUDIODRIVER", "directsound");
						}
						catch (Exception exception2)
						{
						}
						SetUpWindow.ClosCast();
						Thread.Sleep(500);
						if (!ConstDefine.IsBradaviaPC)
						{
							try
							{
								string str3 = string.Concat(SetupAddress, "\\PC Connect.exe_RM.Config");
								System.IO.File.Delete(str3);
							}
							catch
							{
							}
						}
						else
						{
							try
							{
								string setupAddress1 = string.Concat(SetupAddress, "\\PC Connect.exe.Config");
								string str4 = string.Concat(SetupAddress, "\\PC Connect.exe_RM.Config");
								System.IO.File.Copy(str4, setupAddress1, true);
								System.IO.File.Delete(str4);
							}
							catch
							{
							}
						}
						System.Environment.Exit(0);
					}
					else
					{
						System.Environment.Exit(1);
					}
				});
				thread.Name = "progressBar";
				thread.IsBackground = true;
				thread.Start();
			}
			catch (Exception exception)
			{
				System.Environment.Exit(1);
			}
		}

		private void callback(int arg1, int arg2)
		{
		}
	}
}
