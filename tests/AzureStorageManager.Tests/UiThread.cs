/*
 * Runs a WPF Dispatcher loop on a background STA thread, with DispatcherHelper initialised there
 * and a MainViewModel installed, so tests can drive view models on a UI thread. Invoke and Flush
 * post work to that Dispatcher and block the test thread for up to 30 seconds. Exceptions that
 * escape the loop are queued in Errors, and Flush rethrows them. On Mono, Harmony prefixes replace
 * four Dispatcher overloads and forward them to the priority-first BeginInvoke. The "UI" xUnit
 * collection shares one instance and runs its tests one at a time.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Threading;
using AzureStorageManager.ViewModels;
using GalaSoft.MvvmLight.Threading;
using HarmonyLib;
using Xunit;

namespace AzureStorageManager.Tests
{
    /// <summary>
    /// A UI thread for the view models, as MainWindow gives them: DispatcherHelper is initialised
    /// on it and ViewModelLocator.Main is a MainViewModel. On Mono the Dispatcher calls that the
    /// program uses and Mono leaves unimplemented are routed to the one that works.
    /// </summary>
    public class UiThread : IDisposable
    {
        private readonly Thread thread;
        /// <summary>
        /// A new frame is made on each turn of the loop, and Dispose clears Continue on the current
        /// one so that PushFrame returns.
        /// </summary>
        private DispatcherFrame frame;
        /// <summary>
        /// Set by the callback that Dispose posts, so the loop stops instead of pushing another
        /// frame.
        /// </summary>
        private volatile bool stop;

        public Dispatcher Dispatcher { get; private set; }

        /// <summary>
        /// Each entry is an exception that escaped PushFrame, unwrapped from
        /// TargetInvocationException when it has an inner exception; each Flush call takes out one
        /// entry.
        /// </summary>
        public ConcurrentQueue<Exception> Errors { get; } = new ConcurrentQueue<Exception>();

        public UiThread()
        {
            if (Type.GetType("Mono.Runtime") != null)
                PatchMonoDispatcher();

            // The constructor waits on this so Dispatcher is set before Invoke first uses it.
            var ready = new ManualResetEventSlim();
            thread = new Thread(() =>
            {
                // Reset comes before Initialize so that DispatcherHelper binds to this thread's
                // dispatcher rather than one kept from an earlier instance.
                DispatcherHelper.Reset();
                DispatcherHelper.Initialize();
                Dispatcher = Dispatcher.CurrentDispatcher;
                ready.Set();
                // An exception ends PushFrame, so a fresh frame is pushed to keep the thread
                // pumping until stop is set.
                while (!stop)
                {
                    frame = new DispatcherFrame();
                    try { Dispatcher.PushFrame(frame); }
                    catch (Exception e) { Errors.Enqueue(e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e); }
                }
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.Wait();
            // The locator's MainViewModel is created on the UI thread, as MainWindow would create
            // it.
            Invoke(() => ViewModelLocator.Main = new MainViewModel());
        }

        /// <summary>
        /// Runs the action on the UI thread and waits for it.
        /// </summary>
        public void Invoke(Action action)
        {
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                // The action's exception is caught inside the callback, so it never reaches
                // Errors; it is rethrown on the caller, wrapped in TargetInvocationException.
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                }));
                if (!done.Wait(30000)) throw new TimeoutException();
            }
            if (error != null) throw new TargetInvocationException(error);
        }

        /// <summary>
        /// Waits until everything queued on the UI thread so far has run, and rethrows what any
        /// of it threw.
        /// </summary>
        public void Flush()
        {
            using (var done = new ManualResetEventSlim())
            {
                // SystemIdle runs after higher-priority items, so done is set only once the work
                // queued ahead of it has run.
                Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new Action(done.Set));
                if (!done.Wait(30000)) throw new TimeoutException();
            }
            if (Errors.TryDequeue(out var error))
                throw new TargetInvocationException(error);
        }

        /// <summary>
        /// Loads a node as the tree does (AsyncRefresh) and waits for its UI refresh.
        /// </summary>
        internal void Load(AsyncLoadViewModel node)
        {
            node.AsyncRefresh();
            // Polls IsLoading from the test thread, then Flush lets the UI-thread updates posted
            // by the load finish.
            WaitFor(() => !node.IsLoading);
            Flush();
        }

        /// <summary>
        /// Adds the job to the job list and runs it, as the windows do, then waits for the
        /// changes it posts to the view models.
        /// </summary>
        internal JobViewModel Run(JobViewModel job)
        {
            // Wait blocks the test thread until the job's task ends; a failure arrives as an
            // AggregateException.
            ViewModelLocator.Main.AddJobAndRunAsync(job).Wait();
            Flush();
            return job;
        }

        /// <summary>
        /// Checks the condition every 20 ms on the calling thread and gives up with
        /// TimeoutException after 60 seconds.
        /// </summary>
        public void WaitFor(Func<bool> condition)
        {
            var deadline = DateTime.UtcNow.AddSeconds(60);
            while (!condition())
            {
                if (DateTime.UtcNow > deadline) throw new TimeoutException();
                Thread.Sleep(20);
            }
        }

        public void Dispose()
        {
            // Send priority puts this callback ahead of queued work; stop is set first so the loop
            // exits once the frame ends.
            Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(() => { stop = true; frame.Continue = false; }));
            // The thread is a background thread, so it can't keep the process alive if it outlasts
            // the five-second join.
            thread.Join(5000);
        }

        private static void PatchMonoDispatcher()
        {
            var harmony = new Harmony("tests.mono.dispatcher");
            var type = typeof(Dispatcher);
            harmony.Patch(type.GetMethod("InvokeAsync", new[] { typeof(Action) }), new HarmonyMethod(typeof(UiThread), nameof(InvokeAsync)));
            harmony.Patch(type.GetMethod("InvokeAsync", new[] { typeof(Action), typeof(DispatcherPriority) }), new HarmonyMethod(typeof(UiThread), nameof(InvokeAsyncPriority)));
            harmony.Patch(type.GetMethod("BeginInvoke", new[] { typeof(Delegate), typeof(object[]) }), new HarmonyMethod(typeof(UiThread), nameof(BeginInvoke)));
            harmony.Patch(type.GetMethod("BeginInvoke", new[] { typeof(Delegate), typeof(DispatcherPriority), typeof(object[]) }), new HarmonyMethod(typeof(UiThread), nameof(BeginInvokePriority)));
        }

        /// <summary>
        /// A Harmony prefix: returning false skips the original method, and __instance and __result
        /// are the patched call's target and return value.
        /// </summary>
        private static bool InvokeAsync(Dispatcher __instance, Action callback, ref DispatcherOperation __result)
        {
            __result = __instance.BeginInvoke(DispatcherPriority.Normal, callback);
            return false;
        }

        private static bool InvokeAsyncPriority(Dispatcher __instance, Action callback, DispatcherPriority priority, ref DispatcherOperation __result)
        {
            __result = __instance.BeginInvoke(priority, callback);
            return false;
        }

        private static bool BeginInvoke(Dispatcher __instance, Delegate method, object[] args, ref DispatcherOperation __result)
        {
            __result = Post(__instance, DispatcherPriority.Normal, method, args);
            return false;
        }

        private static bool BeginInvokePriority(Dispatcher __instance, Delegate method, DispatcherPriority priority, object[] args, ref DispatcherOperation __result)
        {
            __result = Post(__instance, priority, method, args);
            return false;
        }

        /// <summary>
        /// Spreads args over the BeginInvoke overloads, for example {a, b, c} becomes
        /// BeginInvoke(priority, method, a, {b, c}), while a null or empty array calls the
        /// delegate-only overload.
        /// </summary>
        private static DispatcherOperation Post(Dispatcher dispatcher, DispatcherPriority priority, Delegate method, object[] args)
        {
            if (args == null || args.Length == 0)
                return dispatcher.BeginInvoke(priority, method);
            if (args.Length == 1)
                return dispatcher.BeginInvoke(priority, method, args[0]);
            return dispatcher.BeginInvoke(priority, method, args[0], args.Skip(1).ToArray());
        }
    }

    [CollectionDefinition("UI", DisableParallelization = true)]
    public class UiCollection : ICollectionFixture<UiThread>
    {
    }
}
