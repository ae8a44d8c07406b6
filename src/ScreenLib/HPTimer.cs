using System.Runtime.InteropServices;
using System.Threading;
using System.ComponentModel;

namespace ScreenLib
{
	/// <summary>
	/// This is a high-performance timer used in our engine for time critical tasks.
	/// </summary>
	public class HPTimer
	{
		private long startTime;
		private long stopTime;
		private long frequency;
		private double lastFrameTime;
		private long avStartTime;
		private double averageFrameTime;

		/// <summary>
		/// Windows API function for grabbing the WinPC hardware counter.
		/// Note that according to the MS docs, this timer is not guaranteed
		/// to be infallible.
		/// </summary>
		/// <param name="lpPerformanceCount">The current count.</param>
		/// <returns>False if unsupported, otherwise true if successful</returns>
		[DllImport("Kernel32.dll")]
		static extern bool QueryPerformanceCounter(out long lpPerformanceCount);
		/// <summary>
		/// Windows API function for grabbing the WinPC hardware counter frequency.
		/// Note that according to the MS User Guide, this is normally a fixed value.
		/// </summary>
		/// <param name="lpFrequency"> Reference to a long variable to hold the frequency</param>
		/// <returns>False if HP counter not supported</returns>
		[DllImport("Kernel32.dll")]
		static extern bool QueryPerformanceFrequency(out long lpFrequency);

		/// <summary>
		/// We initialize everything, and get the hardware counter.
		/// </summary>
		public HPTimer()
		{
			startTime = 0;
			stopTime = 0;
			lastFrameTime = 0;
			avStartTime = 0;
			averageFrameTime = 0;
			// A false return means no high-resolution counter, so construction fails instead of
			// dividing by a zero frequency later.
			if (!QueryPerformanceFrequency(out(frequency)))
			{
				throw new Win32Exception();
			}
		}

		/// <summary>
		/// If the hardware timer is unsupported, StartTime and StopTime
		/// are undefined.  Therefore, LastFrameTime and AverageFrameTime
		/// will be undefined as well.
		/// </summary>
		public void Start() 
		{
			// This grants all the threads a piece of the CPU's time.
			// In theory, this should give the lowest latency in case of long processes.
			Thread.Sleep(0);
			QueryPerformanceCounter(out(startTime));
		}

		/// <summary>
		/// Stops the timer and calculates LastFrameTime.
		/// If the timer is unsupported, the time will be undefined.
		/// </summary>
		public void Stop()  
		{
			QueryPerformanceCounter(out(stopTime));
			// Start to Stop is measured, not Stop to Stop, so time spent between frames is not
			// counted.
			lastFrameTime = TimeElapsed;
			// We only want to update the Average Frame Time 
			// if 0.25 seconds have passed.  It evens out the spikes.
			if ((((double)(stopTime - avStartTime)) / ((double)frequency)) >= 0.25)
			{
				averageFrameTime = lastFrameTime;
				avStartTime = stopTime;
			}
		}

		/// <summary>
		/// Returns as a floating point value the average time elapsed per frame
		/// </summary>
		public double AverageFrameTime 
		{
			get 
			{
				return averageFrameTime;
			}
		}

		/// <summary>
		/// Returns as a floating-point value the time elapsed between
		/// the last two calls to Stop()
		/// </summary>
		public double LastFrameTime 
		{
			get 
			{
				return lastFrameTime;
			}
		}
		
		/// <summary>
		/// Returns the time elapsed between the last Start() and Stop(),
		/// capped at 0.1 seconds as a safety limit.
		/// </summary>
		public double SafeFrameTime 
		{
			get 
			{
				// Someone might be dragging the window around the screen while
				// running the code, while their CPU is very busy.  Making 0.1 second
				// the maximum time for a frame to take is still pretty responsive.
				if (lastFrameTime > 0.1f)
				{
					return 0.1f;
				}
				return lastFrameTime;
			}
		}

		/// <summary>
		/// Returns as a floating-point value the time elapsed between
		/// StartTime() and StopTime()
		/// </summary>
		public double TimeElapsed
		{
			get
			{
				// Counter ticks divided by ticks per second: 3,000,000 ticks at 10,000,000 Hz is
				// 0.3 s.
				return (((double)(stopTime - startTime)) / ((double) frequency));
			}
		}

		/// <summary>
		/// Returns as a floating-point value the time elapsed since
		/// the CPU was first brought up
		/// </summary>
		public double CurrentTime 
		{
			get 
			{
				long current;
				// The counter's origin is set by the system, so this is useful only for
				// differences.
				QueryPerformanceCounter(out(current));
				return (((double)(current)) / ((double) frequency)); 
			}
		}

	}

}
