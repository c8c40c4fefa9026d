/*
 * Runs an action on the settable Current context, or inline on the calling thread when Current is
 * null. Send blocks until Current.Send returns. A failure is reported inside the callback, and the
 * captured exception is then thrown again on the caller's thread.
 */
using System;
using System.Threading;
using EvnoTec.ZaldeLix.Windows.Data;

namespace EvnoTec.ZaldeLix.MidaVex
{
	public class MidaVexSynchronizationContext
	{
		public static SynchronizationContext Current { get; set; }

		public static void Send(Action action)
		{
			if (Current == null)
			{
				action();
				return;
			}

			Exception exception = null;
			Current.Send(_ =>
			{ 
				try
				{
					action();
				}
				catch (Exception e)
				{
					RibbonUpdataEngine.NetExceptionProcess(e);
					exception = e;
				}
			}, null);

			if (exception != null)
			{
				throw exception;
			}
		}

		public static void Post(Action action)
		{
			if (Current == null)
			{
				action();
				return;
			}

			Exception exception = null;
			Current.Post(_ =>
			{
				try
				{
					action();
				}
				catch (Exception e)
				{
					RibbonUpdataEngine.NetExceptionProcess(e);
					exception = e;
				}
			}, null);

			if (exception != null)
			{
				throw exception;
			}
		}
	}
}
