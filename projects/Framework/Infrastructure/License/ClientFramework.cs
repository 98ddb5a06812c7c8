/*
 * Defines two license types that hand their data to LicenseBase, and a repeating task that
 * computes a result off the UI thread and then applies it through a dispatcher. BeginExecute
 * starts a cycle. Calculate runs the calculation on a pool thread, marshals the GUI update with
 * dispatcherHelper and blocks until it ends, then queues Sleep, which waits Interval milliseconds
 * before clearing IsCalculating. Because IsCalculating stays set for the whole cycle, calls to
 * BeginExecute made meanwhile are only counted as tries and start nothing.
 */
namespace ALNEVIO.RSProduction.Framework.Infrastructure.License {
	using System;
	using System.Collections.Generic;
	using System.Threading.Tasks;
	using ALNEVIO.RSProduction.Framework.Infrastructure.License;

	internal sealed class RSActLicense : LicenseBase, IRSActLicense, ILicenseBase {
		public RSActLicense(long installation, Nullable<DateTime> createDate, Nullable<DateTime> expireDate, string agreementNumber, string name, string description, string summary, List<Guid> enabledProductFeatures) : base(installation, createDate, expireDate, agreementNumber, name, description, summary, enabledProductFeatures) {
		}
	}

	/// <summary>
	/// Adds one extra long value on top of what LicenseBase stores.
	/// </summary>
	internal class RSStandardSupportLicense : LicenseBase, IRSStandardSupportLicense, ILicenseBase {
		public RSStandardSupportLicense(long installation, Nullable<DateTime> createDate, Nullable<DateTime> expireDate, string agreementNumber, string name, string description, string summary, List<Guid> enabledProductFeatures, long tickets) : base(installation, createDate, expireDate, agreementNumber, name, description, summary, enabledProductFeatures) {
			this.Tickets = tickets;
		}

		public long Tickets {
			get;
		}
	}
}

namespace ALNEVIO.RSProduction.Framework.Infrastructure.Event {
	using System;
	using System.Threading;
	using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;

	internal class UpdateGUIContinuousTask {
		private Guid id;
		private readonly object myLock = new object();
		private readonly Action<IContinuousTaskResult> updateGUIAction;
		private bool enabled;
		/// <summary>
		/// Reset before each dispatch and set in UpdateGUI's finally, so the wait in Calculate ends
		/// even when UpdateGUI returns early or throws.
		/// </summary>
		private readonly ManualResetEvent updateGuiTaskFinished = new ManualResetEvent(false);
		private readonly ManualResetEvent sleep = new ManualResetEvent(false);
		private DateTime lastExecution;
		private long totalNumberOfErrors;
		private long totalNumberOfExecutions;
		private long totalNumberOfExecutionTries;
		private double averageExecutionTime;
		private double lastExecutionTime;
		/// <summary>
		/// Tracks the stage of the current cycle: 0 at start, 1 once Calculate runs, 2 after the
		/// GUI update or a failed calculation. Each stage checks the value the stage before it
		/// leaves.
		/// </summary>
		private int previousStep;
		private readonly IDispatcherHelper dispatcherHelper;
		public UpdateGUIContinuousTask(string name, Func<object, IContinuousTaskResult> calculationAction, Action<IContinuousTaskResult> updateGUIAction, object parameter, int interval, IDispatcherHelper dispatcherHelper) {
			this.Name = name;
			this.Interval = interval;
			this.Parameter = parameter;
			this.CalculationAction = calculationAction;
			this.IsCalculating = false;
			this.id = Guid.NewGuid();
			this.updateGUIAction = updateGUIAction;
			this.enabled = true;
			this.dispatcherHelper = dispatcherHelper;
		}

		public Guid Id {
			get {
				return this.id;
			}
		}

		public Func<object, IContinuousTaskResult> CalculationAction {
			get;
		}

		public Action<IContinuousTaskResult> UpdateGUIAction {
			get {
				return this.updateGUIAction;
			}
		}

		/// <summary>
		/// Every call counts as a try, but a cycle starts only when none is running, the task is
		/// enabled and the token is not cancelled.
		/// </summary>
		public void BeginExecute(CancellationToken token) {
			this.totalNumberOfExecutionTries++;
			if (this.IsCalculating || !this.enabled || token.IsCancellationRequested) {
				return;
			}
			this.IsCalculating = true;
			// The start time taken here is what UpdateGUI later measures the total cycle time
			// from.
			this.lastExecution = DateTime.Now;
			this.totalNumberOfExecutions++;
			this.previousStep = 0;
			System.Threading.Tasks.Task.Factory.StartNew(() => {
				this.Calculate(token);
			});
		}

		private void Calculate(CancellationToken token) {
			try {
				if (token.IsCancellationRequested || !this.enabled) {
					return;
				}
				if (this.previousStep != 0) {
					throw new InvalidOperationException("Abnormal execution order!");
				}
				this.previousStep = 1;
				IContinuousTaskResult result = null;
				bool proceed = true;
				if (this.CalculationAction != null) {
					try {
						result = this.CalculationAction(this.Parameter);
					} catch (Exception ex) {
						// A failed calculation skips the GUI update but still sets step 2, so
						// Sleep passes its order check and the interval is still kept.
						proceed = false;
						this.HandleException(ex);
					}
				}
				if (proceed) {
					if (token.IsCancellationRequested || !this.enabled) {
						return;
					}
					this.updateGuiTaskFinished.Reset();
					this.dispatcherHelper.Invoke(() => {
						this.UpdateGUI(result, token);
					});
					// Blocks this pool thread until the dispatched update finishes, so Sleep is
					// only queued after the GUI has been updated.
					this.updateGuiTaskFinished.WaitOne();
				} else {
					this.previousStep = 2;
				}
			} catch (Exception ex) {
				this.HandleException(ex);
			} finally {
				// On cancellation no Sleep is queued, so IsCalculating is cleared here and a
				// later BeginExecute call can start again.
				if (!token.IsCancellationRequested) {
					System.Threading.Tasks.Task.Factory.StartNew(this.Sleep);
				} else {
					this.IsCalculating = false;
				}
			}
		}

		private void UpdateGUI(IContinuousTaskResult res, CancellationToken token) {
			try {
				if (token.IsCancellationRequested || !enabled) {
					return;
				}
				if (this.previousStep != 1) {
					throw new InvalidOperationException("Abnormal execution order!");
				}
				this.previousStep = 2;
				this.updateGUIAction(res);
				// Covers the whole cycle from BeginExecute onward, so calculation and dispatch
				// delay are included.
				this.lastExecutionTime = (DateTime.Now - this.lastExecution).TotalMilliseconds;
				// Running mean. For example, an average of 100 ms over 3 earlier executions plus a
				// new 200 ms with the count at 4 gives (100*3+200)/4 = 125 ms.
				this.averageExecutionTime = ((this.averageExecutionTime * (this.totalNumberOfExecutions - 1)) + this.lastExecutionTime) / this.totalNumberOfExecutions;
			} catch (Exception ex) {
				this.HandleException(ex);
			} finally {
				this.updateGuiTaskFinished.Set();
			}
		}

		private void Sleep() {
			try {
				if (this.enabled) {
					if (this.previousStep != 2) {
						throw new InvalidOperationException("Abnormal execution order!");
					}
					// Waits for the full Interval unless the event is signalled. A disabled task
					// skips the wait and is freed at once.
					this.sleep.WaitOne(this.Interval);
				}
			} catch (Exception ex) {
				this.HandleException(ex);
			} finally {
				// Clearing the flag only after the wait is what spaces cycles at least Interval
				// apart.
				this.IsCalculating = false;
			}
		}

		/// <summary>
		/// Errors are only counted. Nothing is rethrown or logged.
		/// </summary>
		private void HandleException(Exception ex) {
			this.totalNumberOfErrors++;
		}

		public bool Enabled {
			get {
				lock (myLock) {
					return this.enabled;
				}
			}
			set {
				lock (myLock) {
					this.enabled = value;
				}
			}
		}

		public bool IsCalculating {
			get;
			set;
		}

		public string Name {
			get;
		}

		public int Interval {
			get;
		}

		public object Parameter {
			get;
		}
	}

	/// <summary>
	/// Mutable holder passed from the calculation delegate to the GUI update delegate.
	/// </summary>
	public class ContinuousTaskResult : IContinuousTaskResult {
		private object _result;

		public object Result {
			get {
				return this._result;
			}
			set {
				this._result = value;
			}
		}
	}
}
