/*
 * Dispatches native device events to managed handlers, using background threads that block on the
 * events' wait handles. GetMonitor returns one NativeEventMonitor per device number and access
 * mode, shared through a static table. Each monitor spreads registrations over EventMonitorThread
 * objects, each holding at most 63 event ids, because WaitHandle.WaitAny accepts at most 64
 * handles and slot 0 is kept for a management event. Adding a new id, or removing the last
 * receiver of one, sets the management event so the thread rebuilds its handle array. A thread
 * whose last event is removed is stopped and dropped, and monitors with no threads are purged on
 * later GetMonitor calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Automation.LordaVia;

namespace Automation.LordaVia
{
    internal class NativeEventMonitor
    {
        public static NativeEventMonitor GetMonitor(int deviceNumber, AccessMode mode)
        {
            // ModeWriteWithReset shares the ModeWrite monitor, so both write modes see the same
            // registrations.
            if (mode == AccessMode.ModeWriteWithReset)
            {
                mode = AccessMode.ModeWrite;
            }

            // The device number fills the low 16 bits and the mode value the bits above, giving
            // one key per device and mode.
            int deviceKey = deviceNumber | ((int)mode << 16);
            NativeEventMonitor monitor = null;

            // get monitor object if existed.
            lock (s_cachedMonitors)
            {
                // try to find monitor.
                if (!s_cachedMonitors.TryGetValue(deviceKey, out monitor))
                {
                    monitor = new NativeEventMonitor();
                    // add monitor object into table.
                    s_cachedMonitors[deviceKey] = monitor;
                }

                // remove dead monitor, except current one.
                if (s_cachedMonitors.Count > 1)
                {
                    int[] keys = new int[s_cachedMonitors.Count];
                    s_cachedMonitors.Keys.CopyTo(keys, 0);
                    foreach (int key in keys)
                    {
                        // Every other cached monitor without threads is discarded. The one being
                        // returned is kept even when empty, so the caller receives a monitor that
                        // is still in the table.
                        if (s_cachedMonitors[key] != monitor && s_cachedMonitors[key].m_monitorThreads.Count == 0)
                        {
                            s_cachedMonitors.Remove(key);
                        }
                    }
                }
            }

            return monitor;
        }

        private NativeEventMonitor()
        {
        }

        // event management
        public void RegisterEvent(EventId id, WaitHandle handle, NativeEventHandler receiver)
        {
            lock (m_monitorThreads)
            {
                int i;
                for (i = 0; i < m_monitorThreads.Count; i++)
                {
                    // Threads are tried in order. AddEvent returns false only when a thread
                    // already holds 63 ids and this id is not among them, so a new thread is
                    // created only when every existing one is full.
                    if (((EventMonitorThread)m_monitorThreads[i]).AddEvent(id, handle, receiver))
                    {
                        break;
                    }
                }
                if (i >= m_monitorThreads.Count)
                {
                    EventMonitorThread thread = new EventMonitorThread();
                    m_monitorThreads.Add(thread);
                    thread.AddEvent(id, handle, receiver);
                }
            }
        }

        public void UnregisterEvent(EventId id, NativeEventHandler receiver)
        {
            lock (m_monitorThreads)
            {
                for (int i = 0; i < m_monitorThreads.Count; i++)
                {
                    EventMonitorThread thread = ((EventMonitorThread)m_monitorThreads[i]);
                    // Only the first thread holding the id is changed. An emptied thread has
                    // already stopped its wait loop inside RemoveEvent, and it is dropped from the
                    // list.
                    if (thread.RemoveEvent(id, receiver))
                    {
                        if (thread.EventCount == 0)
                        {
                            m_monitorThreads.Remove(thread);
                        }
                        break;
                    }
                }
            }
        }

        static readonly Dictionary<int, NativeEventMonitor> s_cachedMonitors = new Dictionary<int, NativeEventMonitor>();
        private ArrayList m_monitorThreads = new ArrayList();
    }

    internal class EventMonitorThread
    {
        /*********************************************************************
         * constants and variables
         *********************************************************************/
        public const int EVENT_COUNT_MAX = 64 - 1;
        public const bool MULTI_ADD_ALLOWED = false;

        /*********************************************************************
         * public APIs.
         *********************************************************************/
        public bool AddEvent(EventId id, WaitHandle handle, NativeEventHandler receiver)
        {
            lock (m_events)
            {
                EventEntry entry;
                bool existed = m_events.TryGetValue(id, out entry);
                if ( !existed && m_events.Count >= EVENT_COUNT_MAX)
                {
                    return false;
                }
                // For a new id, the entry is the default struct with a null Receiver, so this
                // duplicate check is skipped.
                if (entry.Receiver != null)
                {
                    //
                    // Function Delegate.GetInvocationList() is very slow, 
                    // we only use it here to avoid registering the same receiver twice.
                    // 
                    Delegate[] receivers = entry.Receiver.GetInvocationList();
                    // Adding the same receiver twice does nothing but still reports success, so
                    // one native signal never calls that receiver twice.
                    if (Array.IndexOf(receivers, receiver) != -1)
                    {
                        return true;
                    }
                }

                // The stored handle is overwritten on every add.
                entry.Handle = handle;
                entry.Receiver = (NativeEventHandler)Delegate.Combine(entry.Receiver, receiver);
                m_events[id] = entry;

                if (!existed)
                {
                    // Only a new id changes the wait set, so only then is the thread woken to
                    // rebuild its arrays.
                    m_mgmtEvent.Set();
                }

                // This is called on every add; it returns at once while the thread is alive.
                StartMonitorThread();
            }
            return true;
        }

        public bool RemoveEvent(EventId id, NativeEventHandler receiver)
        {
            lock (m_events)
            {
                EventEntry entry;
                if (!m_events.TryGetValue(id, out entry))
                {
                    return false;
                }
                // The method returns true whenever the id exists, even if this receiver was not
                // attached to it.
                entry.Receiver = (NativeEventHandler)Delegate.Remove(entry.Receiver, receiver);
                if (entry.Receiver == null)
                {
                    m_events.Remove(id);
                    m_mgmtEvent.Set();
                }
                else
                {
                    m_events[id] = entry;
                }
                if (m_events.Count == 0)
                {
                    // With no ids left the wait thread is stopped; a later AddEvent starts a new
                    // one.
                    StopMonitorThread();
                }
            }
            return true;
        }

        public int EventCount
        {
            get { return m_events.Count; }
        }
        
        /*********************************************************************
         * thread management.
         *********************************************************************/
        private void StartMonitorThread()
        {
            if (m_thread != null && m_thread.IsAlive)
            {
                return;
            }

            m_keepGoing = true;
            m_thread = new Thread(new ThreadStart(NativeEventMonitorThread));
            m_thread.IsBackground = true;
            m_thread.Start();
        }

        private void StopMonitorThread()
        {
            if (m_thread != null && m_thread.IsAlive)
            {
                // The flag is cleared and the management event set so the blocked WaitAny returns.
                // The method then waits 100 ms without joining. Clearing m_thread makes the old
                // loop exit even if StartMonitorThread later sets m_keepGoing back to true for a
                // new thread.
                m_keepGoing = false;
                m_mgmtEvent.Set();
                Thread.Sleep(100);
                m_thread = null;
            }
        }

        private void NativeEventMonitorThread()
        {
            WaitHandle[] handles;
            int[] ids;

            BuildActiveEventArray(out ids, out handles);

            // Comparing m_thread with the current thread lets a superseded loop end after
            // StopMonitorThread, even once a newer thread has reset m_keepGoing.
            while (m_keepGoing && m_thread == Thread.CurrentThread)
            {
                // The arrays are a snapshot: index 0 is the management event, and any other index
                // n maps to ids[n].
                int index = WaitHandle.WaitAny(handles, Timeout.Infinite, true);
                if (index == WaitHandle.WaitTimeout)
                {
                    continue;
                }
                if (index == 0) // management event
                {
                    if (m_keepGoing)
                    {
                        // A management signal after a stop leaves the arrays unchanged, and the
                        // loop condition then ends the thread.
                        BuildActiveEventArray(out ids, out handles);
                    }
                }
                else
                {
                    OnNativeEventSignaled((EventId)ids[index]);
                }
            }
        }

        private readonly Dictionary<EventId, EventEntry> m_events = new Dictionary<EventId, EventEntry>();
        private readonly AutoResetEvent m_mgmtEvent = new AutoResetEvent(false);

        private void BuildActiveEventArray(out int[] ids, out WaitHandle[] handles)
        {
            lock (m_events)
            {
                int count = m_events.Count + 1;
                ids = new int[count];
                handles = new WaitHandle[count];
                // Slot 0 is reserved for the management event, so a thread with 63 ids waits on 64
                // handles.
                ids[0] = -1;
                handles[0] = m_mgmtEvent; // management event is always first one.
                int index = 1;

                foreach (KeyValuePair<EventId, EventEntry> pair in m_events)
                {
                    ids[index] = (int)(pair.Key);
                    handles[index] = pair.Value.Handle;
                    index++;
                }
            }
        }

        private void OnNativeEventSignaled(EventId id)
        {
            NativeEventHandler receiver;
            lock (m_events)
            {
                EventEntry entry;
                // If the id was removed after the snapshot, TryGetValue leaves a default entry
                // whose null Receiver skips the call.
                m_events.TryGetValue(id, out entry);
                receiver = entry.Receiver;
            }
            if (receiver != null)
            {
                // The receiver is invoked on this monitor thread and outside the lock, so its work
                // does not block registration from other threads.
                receiver(id);
            }
        }

        /*********************************************************************
         * memebers.
         *********************************************************************/
        private struct EventEntry
        {
            public WaitHandle Handle;
            public NativeEventHandler Receiver;
        }

        private Thread m_thread;
        private bool m_keepGoing;
    }
}
