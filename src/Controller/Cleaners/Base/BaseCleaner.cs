/*
 * Base type for cleaners that each handle one application. A subclass supplies its path, display
 * name, process name, icon and a list of garbage categories, and each category carries a
 * funcClearing delegate. ExecutorCategoryFuncs walks those categories in order and shows each
 * description on the scanning page. It runs each delegate through ConditionalExecutor, then links
 * the category to the app and the result directory to the category. IsInstalled and IsRunning
 * probe the file system and the process list, and they log failures instead of throwing.
 */
using RalriNia.Controller.Services;
using RalriNia.Controller.Utilities.Prefetch;
using RalriNia.Model;
using RalriNia.Model.ComponentModel;
using RalriNia.Model.Garbage;
using RalriNia.View.Pages;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace RalriNia.Controller.Cleaners.Base
{
	public abstract class BaseCleaner
	{
		/// <summary>
		/// Base field initializers run before any derived constructor body, so subclasses can build
		/// paths from these folders in their own constructors.
		/// </summary>
		public readonly string LocalApplicationData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

		public readonly string AppData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

		public readonly string UserProfile = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

		/// <summary>
		/// This value comes from the environment rather than from GetFolderPath, so it is null when
		/// the variable is unset.
		/// </summary>
		public readonly string ProgramData = Environment.GetEnvironmentVariable("ProgramData");

		public readonly string WinDir = Environment.GetFolderPath(Environment.SpecialFolder.Windows);

		public abstract string AppPath { get; }

		public abstract string AppName { get; }

		public abstract string ProcessName { get; }

		public abstract bool IsVisible { get; }

		public abstract MenuIcon Icon { get; }

		public abstract List<GarbageCategory> GetCategories(GarbageResult garbageResult);

		/// <summary>
		/// When cancellation stops the loop, this returns the categories processed so far. If any
		/// step throws, it returns an empty list and discards the earlier categories.
		/// </summary>
		public async Task<List<GarbageCategory>> ExecutorCategoryFuncs(GarbageResult garbageResult, GarbageApp garbageApp)
		{
			try
			{
				var list = new List<GarbageCategory>();

				foreach (var item in GetCategories(garbageResult))
				{
					if (AsyncHelper.IsCancellationRequested())
						break;

					PageScaning.UpdateCategoryName(item.Description);

					item.Parent = garbageApp;
					item.GarbageDirectory = await ConditionalExecutor(item, garbageResult);
					item.GarbageDirectory.Parent = item;

					list.Add(item);
				}

				return list;
			}
			catch (Exception ex)
			{
				LoggerService.LogError(ex, "Error determining categories selected for execution");
			}

			return new List<GarbageCategory>();
		}

		/// <summary>
		/// Logs every exception but a cancel and turns a null service into an empty
		/// GarbageDirectory, so callers always get an object.
		/// </summary>
		public async Task<GarbageDirectory> ConditionalExecutor(GarbageCategory garbageCategory, GarbageResult garbageResult)
		{
			try
			{
				var garbageService = await garbageCategory.funcClearing.Invoke(garbageResult);
				var garbageDirectory = garbageService?.GetModel();
				return garbageDirectory ?? new GarbageDirectory();

			}
			catch (OperationCanceledException)
			{
				return new GarbageDirectory();
			}
			catch (Exception ex)
			{
				LoggerService.LogError(ex, "Error running the category " + garbageCategory.Name);
				return new GarbageDirectory();
			}
		}

		public bool IsInstalled()
		{
			try
			{
				// An empty path counts as installed, so a cleaner with no path always passes this
				// check.
				if (string.IsNullOrEmpty(AppPath))
					return true;

				return File.Exists(AppPath) || Directory.Exists(AppPath);
			}
			catch (Exception exp)
			{
				LoggerService.LogError(exp, "Error detecting the presence of the application in the system " + AppPath);
				return false;
			}
		}

		public bool IsRunning()
		{
			try
			{
				// Any process with this exact name counts, whatever program it belongs to.
				if (!string.IsNullOrEmpty(ProcessName))
					return Process.GetProcessesByName(ProcessName).Any();

				return false;
			}
			catch (Exception exp)
			{
				LoggerService.LogError(exp, "Error detecting the presence of the application in the system " + AppPath);
				return false;
			}
		}
	}
}
