/*
 * Static helpers that configure NLog at runtime and log a startup header. Each public setup method
 * builds a file or colored-console target and hands it to a shared private method. That method
 * adds the target with a catch-all rule to the current NLog configuration, or to a new one, then
 * reassigns the configuration. Setup and header failures are caught and reported through Trace or
 * the console rather than thrown. The header goes through this class's logger, so it reaches only
 * targets added before the call.
 */
using System;
using System.IO;
using System.Reflection;
using NLog;
using NLog.Config;
using NLog.Layouts;
using NLog.Targets;
using NLog.Targets.Wrappers;
using System.Diagnostics;

namespace SolnoRix.Diagnostics
{
	public static class Log
	{
		private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();

		/// <summary>Adds a very simple, default file target to the logging configuration.
		/// The file is written asynchronously, archived daily and at most 10 archives are kept.
		/// The level defaults to Info.
		/// </summary>
		public static void AddDefaultFileLogTarget(FileInfo file, LogLevel level = null)
		{
			try
			{
				// A null level means Info, because a LogLevel cannot be a compile-time parameter
				// default.
				if (level == null) { level = LogLevel.Info; }

				// Create targets and add them to the configuration 
				var fileTarget = new FileTarget
				{
					Name = "DefaultFileTarget",
					Layout = @"${longdate} ${level} ${callsite:className=True:fileName=False:includeSourcePath=False:methodName=True} ${message} ${exception:format=tostring}",
					FileName = file.FullName,
					KeepFileOpen = false,
					Encoding = System.Text.Encoding.UTF8,
					ArchiveFileName = file.FullName + ".archive.{#}.txt",
					ArchiveEvery = FileArchivePeriod.Day,
					ArchiveNumbering = ArchiveNumberingMode.Rolling,
					MaxArchiveFiles = 10,
					AutoFlush = true,
					ConcurrentWrites = true
				};
				// The file is written through a queue of up to 5000 events; once it is full,
				// events are discarded rather than blocking the logging thread.
				var wrapper = new AsyncTargetWrapper
				{
					Name = "AsyncDefaultFileTarget",
					WrappedTarget = fileTarget,
					QueueLimit = 5000,
					OverflowAction = AsyncTargetWrapperOverflowAction.Discard
				};
				// The target is registered under the wrapper's fixed name, so after the first
				// call, later calls are ignored, even with a different file.
				AddLogTarget(wrapper, wrapper.Name, level);
				
			}
			catch (Exception ex)
			{
				Trace.TraceError("Exception in AddDefaultFileLogTarget: {0}", ex.Message);
			}
		}

		private static void AddLogTarget(Target target, string targetName, LogLevel level)
		{

			// Configuration is null when nothing has been loaded yet; a new configuration then
			// starts empty.
			var config = LogManager.Configuration ?? new LoggingConfiguration();

			// An existing target with this name means the call does nothing, so duplicate setup
			// calls add no second rule.
			if (config.FindTargetByName(targetName) == null)
			{
				config.AddTarget(targetName, target);
				
				// The "*" pattern matches every logger name, and level is the minimum level that
				// reaches the target.
				var rule = new LoggingRule("*", level, target);
				config.LoggingRules.Add(rule);
				// The assignment makes NLog apply the changed configuration; a newly created
				// configuration would otherwise never take effect.
				LogManager.Configuration = config;
			}

		}

		public static void AddDefaultConsoleLogTarget(LogLevel level, bool includeMethodDetail = false)
		{
			try
			{
				// Create targets and add them to the configuration 
				var consoleTarget = new ColoredConsoleTarget { Name = "DefaultConsoleTarget"};

				// The detailed layout adds the calling method's name, without its class name.
				if (includeMethodDetail) consoleTarget.Layout = @"${date:format=HH\:mm\:ss.fff} ${level} ${callsite:className=False:fileName=False:includeSourcePath=False:methodName=True} ${message} ${exception:format=tostring}";
				else consoleTarget.Layout = @"${date:format=HH\:mm\:ss.fff} ${level} ${message} ${exception:format=tostring}";

				AddLogTarget(consoleTarget, consoleTarget.Name, level);

			}
			catch (Exception ex)
			{
				Console.WriteLine("Exception setting up NLOG console target: {0}", ex.Message);
			}
		}

		/// <summary>
		/// Logs a diagnostic-worthy header, including metadata such as machine name, user name, app info, etc.
		/// </summary>
		public static void WriteLogHeader()
		{
			try
			{
				string[] args = Environment.GetCommandLineArgs();
				Logger.Info("-------------------------------------------------");
				// args[0] is the executable's path; only its file name is logged.
				Logger.Info("EXE File: {0}", new FileInfo(args[0]).Name);
				// This is the version of the assembly that contains Log, which may differ from the
				// entry executable's version.
				Logger.Info("Version: {0}", Assembly.GetExecutingAssembly().GetName().Version);
				Logger.Info("Machine Name: {0}", Environment.MachineName);
				Logger.Info("OS: {0}", Environment.OSVersion);
				Logger.Info("CLR Version: {0}", Environment.Version);
				Logger.Info("Interactive User?: {0}", Environment.UserInteractive);
				Logger.Info("User: {0}\\{1}", Environment.UserDomainName, Environment.UserName);
				Logger.Info("Processor Count: {0}", Environment.ProcessorCount);
				Logger.Info("-------------------------------------------------");
			}
			catch (Exception ex)
			{
				Trace.TraceError("Exception in WriteLogHeader: {0}", ex.Message);
			}
		}


	}
}
