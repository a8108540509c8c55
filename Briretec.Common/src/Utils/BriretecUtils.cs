using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using NLog.Config;
using Briretec.Common.Infrastructure;

// ReSharper disable CheckNamespace

namespace Briretec.Common.Utils
	// ReSharper restore CheckNamespace
{
	#region Public methods

	public static class BriretecUtils
	{
		public const string COMPANY_NAME2 = "Briretec";
		public const string DATE_TIME_FORMAT = "yyyy-MM-dd";
		public const string DATE_TIME_STRING_FORMAT = "{0:" + DATE_TIME_FORMAT + "}";

		/// <summary>
		///     The branch separator
		/// </summary>
		public const char BRANCH_SEPARATOR = '.';

		/// <summary>
		/// Compares the assembly's full public key, Base64-encoded, with the constant. An unsigned
		/// assembly yields an empty key, which never matches.
		/// </summary>
		public static bool IsBriretecSignedAssembly(Assembly assembly)
		{
			var strKey = Convert.ToBase64String(assembly.GetName().GetPublicKey());
			return string.Equals(BRIRETEC_ASSEMBLY_BASE64_PUBLIC_KEY, strKey, StringComparison.Ordinal);
		}
		
		public const string BRIRETEC_ASSEMBLY_BASE64_PUBLIC_KEY =
			"ACQAAASAAACUAAAABgIAAAAkAABSU0ExAAQAAAEAAQDr8E2EKcEwpkFJUWXpd+17JZEtDD3" +
			"/aLZxkImY5AsrXDodYZW04GvCDYBd5b/oQAir7E0XL9GL7iUaAjsa14TfTUpMo4sU4lfS2wy" +
			"QNbblqHIL1rmCc76BuZOXmQyErIfqmbEGRPrv3oMo2tMejWRMffTt95eThJzkxpytPxpY1g==";

		// ReSharper disable once StringLiteralTypo
		public const string BRIRETEC_HEX_PUBLIC_KEY =
			"0024000004800000940000000602000000240000525341310004000001000100ebf04d84" +
			"29c130a641495165e977ed7b25912d0c3dff68b671908998e40b2b5c3a1d6195b4e06bc2" +
			"0d805de5bfe84008abec4d172fd18bee251a023b1ad784df4d4a4ca38b14e257d2db0c90" +
			"35b6e5a8720bd6b98273be81b99397990c84ac87ea99b10644faefde8328dad31e8d644c" +
			"7df4edf79793849ce4c69cad3f1a58d6";

		public const string AssemblyBuildDateKey = "BuildDate";
		public const string AssemblyBrandKey = "Brand";

		/// <summary>
		///     Defines the prime used for hash code generation
		/// </summary>
		public const int PRIME = 37;

		public const int MIN_SLEEP_INTERVAL = 1000;

		/// <summary>
		///     Converts the time span to obvious kind
		/// </summary>
		/// <param name="timeSpan">The time span</param>
		/// <returns>String representation of time span</returns>
		public static string TimeSpanToObviousKind(TimeSpan timeSpan)
		{
			// Uses the component parts, not totals, so whole days are dropped. For example, 1 day
			// 2 hours 5 seconds gives "2h5s".
			var hours = timeSpan.Hours;
			var minutes = timeSpan.Minutes;
			var seconds = timeSpan.Seconds;
			var milliseconds = timeSpan.Milliseconds;

			var result = string.Empty;

			if (hours > 0)
			{
				result = result + hours + "h";
			}

			if (minutes > 0)
			{
				result = result + minutes + "m";
			}

			if (seconds > 0)
			{
				result = result + seconds + "s";
			}

			// Milliseconds are also written when nothing else was, so a zero span gives "0ms"
			// rather than an empty string.
			if (milliseconds > 0 || hours == 0 && minutes == 0 && seconds == 0)
			{
				result = result + milliseconds + "ms";
			}

			return result;
		}
		
		/// <summary>
		///     Gets the first class attribute of type T.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="classType"></param>
		/// <returns></returns>
		public static T GetClassAttribute<T>(Type classType)
			where T : Attribute
		{
			// Returns the first match in the order the runtime reports attributes, including
			// inherited ones. It returns null when there is none.
			foreach (var attribute in Attribute.GetCustomAttributes(classType))
			{
				if (attribute is T)
				{
					return attribute as T;
				}
			}
			return null;
		}

		/// <summary>
		///     Tests if object is locked.
		/// </summary>
		/// <param name="obj">The object to test</param>
		/// <returns>true if object is locked</returns>
		public static bool IsLocked(object obj)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}

			// This only reports on other threads. The owning thread can re-enter, so it always
			// sees false. The answer can be stale as soon as it returns.
			if (!Monitor.TryEnter(obj))
			{
				return true;
			}
			Monitor.Exit(obj);
			return false;
		}

		public static T[] ParseEnum<T>(string source, string separator)
			where T : struct
		{
			if (source == null)
			{
				throw new ArgumentNullException("source");
			}

			// Names are not trimmed and an empty segment is kept, so "A, B" or a trailing
			// separator makes Enum.Parse throw.
			var names = source.Split(new[] { separator }, StringSplitOptions.None);
			var types = new List<T>();

			foreach (var name in names)
			{
				types.Add((T)Enum.Parse(typeof(T), name));
			}

			return types.ToArray();
		}

		public static int GetCustomHashCode(IEnumerable<object> objects)
		{
			if (objects == null)
			{
				throw new ArgumentNullException("objects");
			}

			// Order matters. For [a, b] the result is (37*397 + h(a))*397 + h(b). A null item adds
			// 0. Overflow wraps because of unchecked.
			var result = PRIME;

			foreach (var item in objects)
			{
				unchecked
				{
					result *= 397;
					result += (item != null) ? item.GetHashCode() : 0;
				}
			}
			return result;
		}

		/// <summary>
		///     Sleeps for a specified amount of time in a specified context (synchronization domain). The method also returns the
		///     synchronization context.
		///     This method allows to avoid forwarding of sleeping to main program thread.
		///     The method can be interrupted by the specified mutex.
		/// </summary>
		/// <param name="getSleepInterval">Delegate that gets interval of current sleeping in milliseconds </param>
		public static void SleepUtils(Func<int> getSleepInterval)
		{
			SleepUtils(getSleepInterval, null);
		}

		/// <summary>
		///     Sleeps for a specified amount of time in a specified context (synchronization domain). The method also returns the
		///     synchronization context.
		///     This method allows to avoid forwarding of sleeping to main program thread.
		///     The method can be interrupted by the specified mutex.
		/// </summary>
		/// <param name="getSleepInterval">The get sleep interval.</param>
		/// <param name="exitCondition">The function, that defines exit from sleep procedure.</param>
		/// <returns>true if break sleeping by 'checkBreak' function.</returns>
		public static bool SleepUtils(Func<int> getSleepInterval, Func<bool> exitCondition)
		{
			// A null interval delegate skips the sleep and reports no exit.
			if (getSleepInterval == null)
			{
				return false;
			}
			var acc = 0;
			int sleep;
			do
			{
				// The interval and exit condition are read again before every slice of at most
				// MIN_SLEEP_INTERVAL, so either can end the wait early. For example, 2500 ms runs
				// as 1000, 1000, then 500.
				sleep = getSleepInterval();
				// A negative interval ends without sleeping. Zero passes this check, then exits
				// the loop after one exit-condition check.
				if (sleep < 0)
				{
					return false;
				}

				if (exitCondition != null && exitCondition())
				{
					return true;
				}

				var tail = sleep - acc;
				if (tail >= MIN_SLEEP_INTERVAL)
				{
					acc += MIN_SLEEP_INTERVAL;
					Thread.Sleep(MIN_SLEEP_INTERVAL);
				}
				else if (tail > 0)
				{
					acc += tail;
					Thread.Sleep(tail);
				}
			} while (acc < sleep);
			return false;
		}

		/// <summary>
		/// This overload rethrows cancellation, because it passes throwCancelled = true.
		/// </summary>
		public static async Task<bool> SleepUtilsAsync(
			Func<object, int> getSleepInterval,
			object state,
			CancellationToken cancellationToken)
		{
			return await SleepUtilsAsync(getSleepInterval, null, true, state, cancellationToken).ConfigureAwait(false);
		}

		public static async Task<bool> SleepUtilsAsync(
			Func<object, int> getSleepInterval,
			Func<object, bool> exitCondition,
			bool throwCancelled,
			object state,
			CancellationToken cancellationToken)
		{
			if (getSleepInterval == null)
			{
				return false;
			}

			var acc = 0;
			try
			{
				int sleep;
				do
				{
					sleep = getSleepInterval(state);
					// Unlike the synchronous version, zero also returns at once, before the exit
					// condition is checked.
					if (sleep <= 0)
					{
						return false;
					}

					if (exitCondition != null && exitCondition(state))
					{
						return true;
					}

					var tail = sleep - acc;
					if (tail >= MIN_SLEEP_INTERVAL)
					{
						acc += MIN_SLEEP_INTERVAL;
						await MonClock.WaitAsync(MIN_SLEEP_INTERVAL, cancellationToken).ConfigureAwait(false);
					}
					else if (tail > 0)
					{
						acc += tail;
						await MonClock.WaitAsync(tail, cancellationToken).ConfigureAwait(false);
					}
				} while (acc < sleep);
			}
			catch (OperationCanceledException)
			{
				// With throwCancelled false, cancellation is swallowed and reported as false, the
				// same as a normal timeout.
				if (throwCancelled)
				{
					throw;
				}
			}

			return false;
		}

		/// <summary>
		///     Silents the dispose. NOTE: Used by PL integration.
		/// </summary>
		public static void SilentDispose(this IDisposable disposable)
		{
			// All exceptions from Dispose are swallowed, including non-disposal failures.
			try
			{
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			catch
			{
			}
		}

		/// <summary>
		///     Silents the dispose.
		/// </summary>
		public static void SilentRelease(this Mutex mutex)
		{
			try
			{
				// ReleaseMutex throws ApplicationException when the calling thread does not own
				// the mutex. That case is ignored.
				mutex?.ReleaseMutex();
			}
			catch (ApplicationException)
			{
			}
		}

		/// <summary>
		///     Using ManualResetEventSlim WaitOne isn't quite correct. In some scenarios possible that WaitOne throws an exception
		///     even if
		///     ManualResetEventSlim wasn't disposed. We use this method to avoid such situations.
		/// </summary>
		/// <param name="mre"></param>
		/// <param name="millis"></param>
		/// <returns></returns>
		public static bool SilentWait(this ManualResetEventSlim mre, int millis)
		{
			try
			{
				// Only ObjectDisposedException is caught, and it maps to false, the same as a
				// timeout. A null mre still throws.
				return mre.Wait(millis);
			}
			catch (ObjectDisposedException)
			{
				return false;
			}
		}

		public static void SilentReset(this ManualResetEventSlim mre)
		{
			try
			{
				mre.Reset();
			}
			catch (ObjectDisposedException)
			{
			}
		}

		/// <summary>
		///     Check if the value is one of the values. It's kind of `A in [B, C, D]` check in python.
		///     Could be used instead of multiple `||` checks.
		/// </summary>
		/// <typeparam name="T">Type of the checked value</typeparam>
		/// <param name="value">The checked value</param>
		/// <param name="items">List of the proposed values</param>
		/// <returns>true if value is one of the items</returns>
		public static bool OneOfValues<T>(this T value, params T[] items)
		{
			// Uses the default equality of T. A null items array gives false, not an exception.
			return items != null && items.Contains(value);
		}

		/// <summary>
		///     Check if the value is one of the values. It's kind of `A in [B, C, D]` check in python.
		///     Could be used instead of multiple `||` checks.
		/// </summary>
		/// <typeparam name="T">Type of the checked value</typeparam>
		/// <param name="value">The checked value</param>
		/// <param name="items">List of the proposed values</param>
		/// <returns>true if value is one of the items</returns>
		public static bool OneOfValues<T>(this T value, IList<T> items)
		{
			return items != null && items.Contains(value);
		}
		
		private static readonly Regex _durationPattern =
			new Regex(@"^((?<h>\d+)h){0,1}((?<m>\d+)m){0,1}((?<s>\d+)s){0,1}((?<ms>\d+)ms){0,1}$");
	}
	#endregion
}
