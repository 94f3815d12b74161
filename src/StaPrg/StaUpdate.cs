using System;
using System.Reflection;
using System.IO;
using System.Diagnostics;

using Agilent.B1500.Nls;
using Agilent.B1500.Test.Bench.ServiceInterface;

namespace Agilent.B1500.StaService
{
	public class StaUpdate
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		private static void Main(string[] args)
		{
			try
			{
				string updateFile = getUpdateFile(args);
				// Without fml.lst nothing runs and no version file is written.
				if (File.Exists(updateFile))
				{
					// The two mode arguments come first; the caller's arguments follow from index
					// 2.
					string[] updateArgs = new string[args.Length+2];
					updateArgs[0] = "Update";
					updateArgs[1] = "Offline";
					args.CopyTo(updateArgs,2);
					DateTime tsBeforeUpdate = getFileTimestamp(updateFile);
					StaProcedure.StartService(updateArgs);
					StaProcedure.StopService();
					DateTime tsAfterUpdate  = getFileTimestamp(updateFile);
					// Create version file after update
					createVersionFile(args);
					// Print updated after update
					if (tsBeforeUpdate<tsAfterUpdate)
					{
						Console.WriteLine("Updated.");
					}
				}
			}
			catch (NlsException ex)
			{
				throw ExceptionMarshalling.CreateApplicationException(ex);
			}
			catch (System.ApplicationException ex)
			{
				throw ExceptionMarshalling.CreateApplicationException(ex);
			}
		}

		/// <summary>
		/// Returns filetimestamp
		/// </summary>
		/// <param name="file">filepath</param>
		/// <returns>filetimestamp</returns>
		private static DateTime getFileTimestamp(string file)
		{
			return File.GetLastWriteTime(file);
		}
		/// <summary>
		/// returns the path name of the file to check for updates (fml.lst)
		/// </summary>
		/// <returns>path name of fml.lst</returns>
		private static string getUpdateFile(string[] args)
		{
			ArgumentList al = new ArgumentList(args); 
			string libPath = getLibPath(al.GetArgValue("DIRPATH"));
			return Path.Combine(libPath,"fml.lst");
		}

		/// <summary>
		/// gets full path name of the library-directory
		/// </summary>
		/// <param name="path">relativ path, uses binPath if null</param>
		/// <returns>absolut path</returns>
		private static string getLibPath(string path)
		{
			if (path != null)
			{
				path = path.Trim();
				if (path.Length > 0)
				{
					path = Path.GetFullPath(path);
				}
				else
				{
					// A blank or whitespace-only DIRPATH counts as absent.
					path = null;
				}
			}
			if (path == null )
			{
				// Without DIRPATH, lib sits beside the bin directory: C:\x\bin gives C:\x\lib.
				path = Path.GetDirectoryName(binPath);
			}
			return Path.Combine(path,"lib");
		}

		private static string binPath 
		{
			get
			{
				// The appended separator makes GetDirectoryName return the base directory itself
				// rather than its parent; for a base directory C:\x\bin this yields C:\x\bin.
				return Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory+Path.DirectorySeparatorChar);
			}
		}

		private static void createVersionFile(string[] args)
		{
			ArgumentList al = new ArgumentList(args); 
			string libPath = getLibPath(al.GetArgValue("DIRPATH"));

			string assemblyFile = Assembly.GetCallingAssembly().Location;
			FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(assemblyFile);

			string[] verSplit = fvi.ProductVersion.Split(new char[1]{'.'} );
			if (verSplit !=  null && verSplit.Length > 1) 
			{
				// ProductVersion 5.2.1 gives .A.5.2; an existing file is never overwritten.
				string versionFile = string.Format(".A.{0}.{1}",verSplit[0], verSplit[1]);
				if (! File.Exists(Path.Combine(libPath,versionFile)))
				{
					StreamWriter sw = File.CreateText(Path.Combine(libPath,versionFile));
					sw.WriteLine(fvi);
					sw.Close();
				}
			}
		}
	}
}
