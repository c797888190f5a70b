// Replacement for KiloWatt's thread pool (outside library, not served): runs tasks on worker
// threads off the game thread, and their completions on the game thread in Update.
// Compiled into GameCommon (linked), since it uses the delegates in GC/KiloWatt.
using System;
using System.Collections.Concurrent;
using System.Threading;
using Microsoft.Xna.Framework;

namespace KiloWatt.Runtime.Support
{
    public class Task
    {
        internal TaskFunction Function;
        internal TaskComplete Completion;
        internal Exception Error;
    }

    public class ThreadPoolComponent : GameComponent
    {
        private readonly BlockingCollection<Task> _queued = new BlockingCollection<Task>();
        private readonly ConcurrentQueue<Task> _finished = new ConcurrentQueue<Task>();

        /// <summary>
        /// Registers itself as a game service, so game code can hand it tasks.
        /// </summary>
        public ThreadPoolComponent(Game game)
            : base(game)
        {
            game.Services.AddService(typeof(ThreadPoolComponent), this);
            int workers = Math.Max(1, Environment.ProcessorCount - 1);
            for (int i = 0; i < workers; i++)
                new Thread(Work) { IsBackground = true, Name = "ThreadPoolComponent " + i }.Start();
        }

        public Task AddTask(TaskFunction function, TaskComplete completion)
        {
            Task task = new Task { Function = function, Completion = completion };
            _queued.Add(task);
            return task;
        }

        private void Work()
        {
            foreach (Task task in _queued.GetConsumingEnumerable())
            {
                try
                {
                    task.Function();
                }
                catch (Exception e)
                {
                    task.Error = e;
                }
                _finished.Enqueue(task);
            }
        }

        /// <summary>
        /// Completions run here, on the game thread.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            Task task;
            while (_finished.TryDequeue(out task))
            {
                if (task.Completion != null)
                    task.Completion(task, task.Error);
            }
        }

        protected override void Dispose(bool disposing)
        {
            _queued.CompleteAdding();
            base.Dispose(disposing);
        }
    }
}
