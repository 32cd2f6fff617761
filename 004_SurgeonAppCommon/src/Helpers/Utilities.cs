/*
 * Provides static helpers: the contact-us email text, byte-size formatting, a property setter that
 * marks models dirty, and extensions that run delegates on the UI thread through IDevice.
 * ContactEmailAddress and EventHandlerExtensions.device are resolved from ServiceLocator.Current
 * when their classes initialize. The service locator must therefore be set up before either class
 * is first used.
 */
using System;
using System.Collections.Generic;
using CommonServiceLocator;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using SurgeonApp.Common.Models;
using System.Text;

namespace SurgeonApp.Common.Helpers
{
	public static class Utilities
	{
		#region Contact Us email

		/// <summary>
		/// The value is looked up once, when the class initializes, and afterwards only changes if
		/// it is assigned directly.
		/// </summary>
		public static string ContactEmailAddress
		{
			get; set;
		} = ServiceLocator.Current.GetInstance<IDevice>().GetString("ContactEmailAddress");

		/// <summary>
		/// The three blank lines at the top leave room for the user's own message above the device
		/// details. Labels come from device strings. If any device query throws, the method returns
		/// an empty string instead of a partial body.
		/// </summary>
		public static string ContactUsBody(IDevice device)
		{
			try
			{
				return new StringBuilder()
				   .AppendLine()
				   .AppendLine()
				   .AppendLine()
				   .AppendLine($"{device.GetString("DEVICE_INFORMATION")}")
				   .AppendLine("============================")
				   .AppendLine($"Android OS: {device.OSVersion()}")
				   .AppendLine($"Surgeon App: {device.AppVersion()}")
				   .AppendLine($"Model: {device.DeviceName()}")
				   .AppendLine($"{device.GetString("TOTAL_DISK_SPACE")}: {device.TotalDiskSpace()}")
				   .AppendLine($"{device.GetString("TOTAL_FREE_SPACE")}: {device.FreeDiskSpace()}").ToString();
			}
			catch (Exception)
			{
				return String.Empty;
			}
		}

		#endregion

		#region bytesToHuman

		/// <summary>
		/// Picks the unit from the base-1024 logarithm of the absolute value and restores the sign
		/// afterwards. For example, 1536 gives a log of about 1.06, floor 1, and 1536/1024 = 1.5,
		/// producing "1.5 KB". -1536 produces "-1.5 KB". Zero returns "0B" with no space.
		/// </summary>
		public static string BytesToString(double byteCount)
		{
			string[] suf = { "B", "KB", "MB", "GB", "TB", "PB", "EB" }; //Longs run out around EB
			if (byteCount == 0)
				return "0" + suf[0];
			double bytes = Math.Abs(byteCount);
			int place = Convert.ToInt32(Math.Floor(Math.Log(bytes, 1024)));
			double num = Math.Round(bytes / Math.Pow(1024, place), 1);
			return string.Format("{0:F1} {1}",(Math.Sign(byteCount) * num), suf[place]);
		}

		/// <summary>
		/// Always formats two decimals using the current culture, for example 3.14159 becomes
		/// "3.14".
		/// </summary>
		public static string floatForm(double d)
		{
			return string.Format("{0:0.00}", d);
		}

		/// <summary>
		/// Converts an atomic size in bytes in to a human readable string.
		/// </summary>
		/// <param name="size">The number of byts which to convert to a string.</param>
		/// <returns>A string displaying the size in a human readable terms.</returns>
		public static string bytesToHuman(long size)
		{
			// Checks each unit band in turn and divides by the band's base. For example, 1536
			// falls in [Kb, Mb) and gives "1.50 Kb", and 500 gives "500.00 byte". Negative sizes
			// are below Kb, so they take the byte branch.
			long Kb = 1 * 1024;
			long Mb = Kb * 1024;
			long Gb = Mb * 1024;
			long Tb = Gb * 1024;
			long Pb = Tb * 1024;
			long Eb = Pb * 1024;

			if (size < Kb) return floatForm(size) + " byte";
			if (size >= Kb && size < Mb) return floatForm((double)size / Kb) + " Kb";
			if (size >= Mb && size < Gb) return floatForm((double)size / Mb) + " Mb";
			if (size >= Gb && size < Tb) return floatForm((double)size / Gb) + " Gb";
			if (size >= Tb && size < Pb) return floatForm((double)size / Tb) + " Tb";
			if (size >= Pb && size < Eb) return floatForm((double)size / Pb) + " Pb";
			if (size >= Eb) return floatForm((double)size / Eb) + " Eb";
			return "???";
		}
		#endregion
	}

	public static class BaseNotify
	{
		/// <summary>
		/// Returns false and changes nothing when the new value equals the old one under the
		/// default comparer. Otherwise it assigns the value, sets IsDirty on senders that implement
		/// iDirty, and raises PropertyChanged with the caller's member name. Because the value is
		/// assigned before the event fires, handlers read the new value.
		/// </summary>
		public static bool SetProperty<T>(this System.ComponentModel.PropertyChangedEventHandler handler, object sender, ref T currentValue, T newValue, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
		{
			if (EqualityComparer<T>.Default.Equals(currentValue, newValue)) return false;
			currentValue = newValue;
			if ((sender as iDirty) != null) ((iDirty)sender).IsDirty = true; 
			if (handler != null)
			{
				handler(sender, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
			return true;
		}
	}


	static class EventHandlerExtensions
	{
		static IDevice device { get; } = ServiceLocator.Current.GetInstance<IDevice>();

		/// <summary>
		/// The handler and arguments are captured in a closure that IDevice.InvokeOnUiThread runs
		/// later, so the handler must not be null when that closure executes.
		/// </summary>
		public static void InvokeOnMainThread<T>(this EventHandler<T> handler, object sender, T args) where T : EventArgs
		{
			device.InvokeOnUiThread(() => { handler(sender, args); });
		}

		public static void InvokeOnMainThread(this EventHandler handler, object sender, EventArgs args)
		{
			device.InvokeOnUiThread(() => { handler(sender, args); });
		}

		public static void InvokeOnMainThread(this EventHandler handler, object sender)
		{
			// Supplies EventArgs.Empty for events that carry no data.
			InvokeOnMainThread(handler, sender, EventArgs.Empty);
		}

		public static void InvokeOnMainThread(this Action action)
		{
			device.InvokeOnUiThread(() => { action(); });
		}
		
		public static void InvokeOnMainThread<T>(this Action<T> action, T t)
		{
			device.InvokeOnUiThread(() => { action(t); });
		}
	}
}
