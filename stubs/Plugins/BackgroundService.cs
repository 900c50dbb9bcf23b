// Stands in for Plugin.BackgroundService: runs each added periodic job's StartJob on its interval.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Plugin.BackgroundService
{
    public interface IPeriodicTask
    {
        TimeSpan Interval { get; }

        Task<bool> StartJob();
    }

    public static class BackgroundAggregatorService
    {
        private static readonly Dictionary<Type, Func<IPeriodicTask>> Factories = new Dictionary<Type, Func<IPeriodicTask>>();
        private static readonly HashSet<Type> Running = new HashSet<Type>();

        /// <summary>
        /// Adding a job type again replaces its factory; a running timer uses the newest one.
        /// </summary>
        public static void Add<T>(Func<T> factory) where T : IPeriodicTask
        {
            lock (Factories)
            {
                Factories[typeof(T)] = () => factory();
            }
        }

        /// <summary>
        /// Starts one timer per added job type; types already running are left as they are.
        /// </summary>
        public static void StartBackgroundService()
        {
            lock (Factories)
            {
                foreach (var type in Factories.Keys)
                {
                    if (Running.Add(type))
                        Task.Run(() => RunJobAsync(type));
                }
            }
        }

        private static IPeriodicTask CreateJob(Type type)
        {
            Func<IPeriodicTask> factory;
            lock (Factories)
            {
                factory = Factories[type];
            }
            return factory();
        }

        private static async Task RunJobAsync(Type type)
        {
            while (true)
            {
                await Task.Delay(CreateJob(type).Interval).ConfigureAwait(false);
                try
                {
                    await CreateJob(type).StartJob().ConfigureAwait(false);
                }
                catch (Exception exception)
                {
                    // A failed run does not stop the timer; the next interval runs the job again.
                    Trace.WriteLine($"{type.Name}.StartJob() => {exception.Message}");
                }
            }
        }
    }
}
