using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.ComponentModel;
using System.Linq;

namespace PortClientShared
{
    /// <summary>
    /// Bounded queue served by one worker thread, which hands each item to OnProcessData in FIFO
    /// order. Events raised by the loop run on that worker thread.
    /// </summary>
    public class ProcessingQueue<TEntity> : IDisposable where TEntity : class
    {
        /// <summary>
        /// Движется ли процесс обработки.
        /// </summary>
        public bool IsStarted { get; private set; }

        /// <summary>
        /// Закончился ли процесс обработки.
        /// </summary>
        public bool IsFinished { get; private set; }

        /// <summary>
        /// Сигнализирует о старте процесса.
        /// </summary>
        public event Action OnStarted;

        /// <summary>
        /// Вызывает обработку стоящих в очереди данных.
        /// </summary>
        public event Action<TEntity> OnProcessData;

        /// <summary>
        /// Сигнализирует об исключении, возникшем при обработке.
        /// </summary>
        public event Action<Exception> OnException;

        /// <summary>
        /// Сигнализирует о завершении процесса обработки.
        /// </summary>
        public event Action<Object, RunWorkerCompletedEventArgs> OnFinished;

        /// <summary>
        /// Сигнализирует о том, что очередь обрботанных данных очищена.
        /// </summary>
        public event Action OnDataQueueFree;

        /// <summary>
        /// Выполняет проверку реальной очистки очереди обработанных данных.
        /// По сути вспомогательный метод для OnDataQueueFree.
        /// </summary>
        public bool IsDataQueueFree
        {
            get
            {
                lock (DataProcessingLocker)
                {
                    return DataQueue.Count == 0;
                }
            }
        }

        /// <summary>
        /// Устанавливает делегат, указывающий на необходимость остановки процесса.
        /// </summary>
        [Obsolete]
        public Func<bool> IsStopping;

        ThreadPriority _QueueLoopPriority;

        string _QueueName;

        private int _DataQueueCapacity = 1;

        /// <summary>
        /// Событие, оповещающее о том, что данные для обработки помещены в очередь
        /// </summary>
        public event Action<int> OnDataQueued;

        AutoResetEvent _BWCompletedWaitHandler = new AutoResetEvent(true);

        /// <summary>
        /// WaitHandle для сигнализации о наличии данных для обработки в очереди DataQueue.
        /// </summary>
        protected EventWaitHandle ProcessingWaitHandle = new AutoResetEvent(false);

        object DataProcessingLocker = new object();

        /// <summary>
        /// Указывает, что необходимо остановить процесс обработки данных.
        /// </summary>
        volatile bool _IsThreadShouldBeStopped;

        /// <summary>
        /// Waithandle, сигнализирующий о наличии свободного места в очереди
        /// </summary>
        EventWaitHandle _QueueWaitHandler = new AutoResetEvent(true);

        private Queue<TEntity> DataQueue = new Queue<TEntity>();

        /// <summary>
        /// Конструктор
        /// </summary>
        public ProcessingQueue(int queueCapacity) : this(queueCapacity, ThreadPriority.Normal, "Queue for type " + typeof(TEntity).ToString())
        { }

        /// <summary>
        /// Конструктор
        /// </summary>
        public ProcessingQueue(int queueCapacity, ThreadPriority queueLoopPriority, string queueName)
        {
            _QueueName = queueName;
            _QueueLoopPriority = queueLoopPriority;
            // A capacity of zero or less means no practical limit. For example, 0 becomes
            // Int32.MaxValue.
            _DataQueueCapacity = queueCapacity > 0 ? queueCapacity : Int32.MaxValue;
            ProcessingWaitHandle = new AutoResetEvent(false);
        }

        public override string ToString()
        {
            return _QueueName;
        }

        /// <summary>
        /// Начать обработку
        /// </summary>
        public void DoWork()
        {
            // Only one worker thread exists at a time. Calling this again still raises OnStarted.
            if (WorkingThread == null)
            {
                _IsThreadShouldBeStopped = false;
                _BWCompletedWaitHandler.Reset();
                WorkingThread = new Thread(DataProcessingLoop);
                WorkingThread.Start();
            }

            RiseOnStarted();
        }

        /// <summary>
        /// Остановить обработку.
        /// </summary>
        public void Stop()
        {
            if (WorkingThread != null)
            {
                // Устанавливаем длаг, указывающий на необходимость остановки процесса.
                _IsThreadShouldBeStopped = true;
                // Активируем, если необходимо WaitHandle для выхода из ожидания появления новых данных
                ProcessingWaitHandle.Set();
                // Ждем сигнала об завершении процесса
                _BWCompletedWaitHandler.WaitOne();

                // Cleared after the worker has finished, so a later DoWork starts a new thread.
                WorkingThread = null;
            }
        }

        /// <summary>
        /// Возникает при отмене, вызове исключения внутри процесса чтения или при нормальном завершении процесса.
        /// </summary>
        private void ProcessingWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            _BWCompletedWaitHandler.Set();
            System.Diagnostics.Trace.WriteLine(string.Format("{0}: max processing queue load was {1} entities",_QueueName,MaxLoad));
            IsStarted = false;
            IsFinished = true;
            if (OnFinished != null)
            {
                OnFinished(sender, e);
            }
        }

        /// <summary>
        /// Сигнализирует о успешном запуске процесса
        /// </summary>
        protected virtual void RiseOnStarted()
        {
            IsFinished = false;
            IsStarted = true;
            if (OnStarted != null)
            {
                OnStarted();
            }
        }

        /// <summary>
        /// Выозвать исключение
        /// </summary>
        protected virtual void RiseOnException(Exception exception)
        {
            if (OnException != null)
            {
                OnException(exception);
            }
        }

        /// <summary>
        /// Вызывает событие обработки значения.
        /// </summary>
        private void RiseOnProcessData(TEntity data)
        {
            if (OnProcessData != null)
            {
                OnProcessData(data);
            }
        }

        /// <summary>
        /// Сигнализирует о том, что очередь обработанных данных очищена.
        /// </summary>
        private void RiseOnDataQueueFree()
        {
            if (OnDataQueueFree != null)
            {
                OnDataQueueFree();
            }
        }

        /// <summary>
        /// Возвращает очередную порцию данных из очереди
        /// </summary>
        private TEntity UnqueueData()
        {
            TEntity res;
            lock (DataProcessingLocker)
            {
                // Null means the queue was empty. A null item that was queued is dequeued and
                // never passed to OnProcessData.
                res = DataQueue.Count > 0 ? DataQueue.Dequeue() : null;
                if (DataQueue.Count < _DataQueueCapacity)
                {
                    _QueueWaitHandler.Set();
                }
            }
            return res;
        }

        /// <summary>
        /// Максимальное число элементов в очереди обработки
        /// </summary>
        public int MaxLoad { get; private set; }

        /// <summary>
        /// Помещение очередной порции на обработку
        /// </summary>
        /// <param name="data">Данные для обработки</param>
        public void QueueData(TEntity data)
        {
            var doEnqueue = false;
            lock (DataProcessingLocker)
            {
                // When the queue is full, the item is dropped with a warning and the caller is not
                // blocked.
                doEnqueue = DataQueue.Count < _DataQueueCapacity;
            }
            if (!doEnqueue)
            {
                Trace.TraceWarning(_QueueName + ": enqueue is not allowed");
            }
            else
            {
                int count = 0;
                // The lock is taken a second time, so the count may change between the capacity
                // check and the enqueue.
                lock (DataProcessingLocker)
                {
                    DataQueue.Enqueue(data);
                    count = DataQueue.Count;
                    // MaxLoad holds the highest count seen at enqueue time and is written to the
                    // trace when the loop ends.
                    MaxLoad = Math.Max(count, MaxLoad);
                }
                ProcessingWaitHandle.Set();
                // Raised outside the lock, with the count taken right after this enqueue.
                if (OnDataQueued != null) OnDataQueued(count);
            }
        }

        /// <summary>
        /// Очистка очереди данных
        /// </summary>
        public void ClearQueue()
        {
            try
            {
                lock (DataProcessingLocker)
                {
                    if (DataQueue != null)
                    {
                        DataQueue.Clear();
                        // IsDataQueueFree takes the same lock again. Monitor locks are re-entrant,
                        // so this does not deadlock.
                        if (IsDataQueueFree)
                        {
                            RiseOnDataQueueFree();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                RiseOnException(ex);
            }
        }

        /// <summary>
        /// Цикл обработки данных
        /// </summary>
        private void DataProcessingLoop()
        {
            // The thread's priority is saved here and restored in finally after the loop ends.
            var priority = System.Threading.Thread.CurrentThread.Priority;
            try
            {
                // Cleared when the loop begins so that Stop blocks until the finally block sets it
                // again.
                _BWCompletedWaitHandler.Reset();
                System.Threading.Thread.CurrentThread.Priority = _QueueLoopPriority;
                TEntity nextData = null;
                while (!DataProcessingIsStopping())
                {
                    try
                    {
                        nextData = UnqueueData();
                        if (nextData != null)
                        {
                            RiseOnProcessData(nextData);
                        }
                        //если поток не был остановлен и очередь данных пуста - ждем новые данные для обработки
                        if (IsDataQueueFree && !DataProcessingIsStopping())
                        {
                            RiseOnDataQueueFree();
                            // This is an auto-reset event, so a Set from QueueData that comes
                            // before this wait is kept and the wait returns at once.
                            ProcessingWaitHandle.WaitOne();
                        }
                    }
                    catch (Exception ex)
                    {
                        // An error from one item is reported, and the loop then moves on to the
                        // next item.
                        RiseOnException(ex);
                    }

                } // конец while (!DataProcessingIsStopping())
                System.Diagnostics.Trace.WriteLine(_QueueName + ": loop ended");
            }
            catch (Exception ex)
            {
                RiseOnException(ex);
            }
            finally
            {
                // Runs in finally so the handle Stop waits on is set even when the loop ends with
                // an exception.
                ProcessingWorker_RunWorkerCompleted(this, new RunWorkerCompletedEventArgs(null, null, false));
                System.Threading.Thread.CurrentThread.Priority = priority;
            }
        }

        private bool DataProcessingIsStopping()
        {
            // Stopping needs all three conditions, so after Stop the loop keeps running until the
            // queue is drained. A non-null IsStopping that returns false keeps it running even
            // then.
            return _IsThreadShouldBeStopped && IsDataQueueFree && (IsStopping == null || IsStopping());
        }

        public void Dispose()
        {
            // Blocks until the worker has processed every item still queued.
            Stop();
        }

        Thread WorkingThread;
    }
}
