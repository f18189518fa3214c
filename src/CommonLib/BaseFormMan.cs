/*
 * Form-based base for managers. It holds the manager's inputs and the sinks it has accepted, and
 * turns responses and events pushed from any thread into calls on the form's own thread. Pushes
 * enqueue under a lock on m_qMessage, and that lock also guards m_MsgThread. A background message
 * thread waits on the queue, takes one message at a time and Invokes OnResponse or OnEvent.
 * StartMsgThread must be called before queued messages are handled, and the form needs a handle
 * for Invoke. StopMsgThread lets the thread drain the queue before it ends. Subclasses override
 * the virtual handlers, whose defaults all return SUCCESS.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using CommonLib.Channels;
using CommonLib.IManager;
using LogLib;

namespace CommonLib.Control
{
    /// <summary>
    /// 폼으로 된 매니저의 바탕: 입구(input)와 받아간 입구(sink)를 가지고,
    /// 다른 스레드에서 온 응답/이벤트를 메시지 스레드가 폼의 스레드로 넘겨준다.
    /// </summary>
    public class BaseFormMan : Form, IBaseMan
    {
        /// <summary>
        /// Goes into the message thread's name. m_nStatus is set only by StartService and
        /// StopService.
        /// </summary>
        public MAN_TYPE m_nManType;
        public SERVICE_STATUS m_nStatus;

        /// <summary>
        /// 이 매니저의 입구들
        /// </summary>
        List<IManInput> m_lstInput = new List<IManInput>();

        /// <summary>
        /// AcceptInput으로 연결된 다른 매니저의 입구를 가진 sink들
        /// </summary>
        protected List<IManInputSink> m_lstInputSink = new List<IManInputSink>();

        /// <summary>
        /// 폼의 스레드에서 처리할 응답(RequestObj)과 이벤트(EventObj)
        /// </summary>
        Queue<object> m_qMessage = new Queue<object>();

        /// <summary>
        /// 메시지 스레드 (멈추면 null)
        /// </summary>
        Thread m_MsgThread;

        public void AddInput(IManInput Input)
        {
            m_lstInput.Add(Input);
        }
        public void AddInputSink(IManInputSink InputSink)
        {
            m_lstInputSink.Add(InputSink);
        }
        /// <summary>
        /// nDestManType 으로 가는 입구
        /// </summary>
        public IManInput GetInput(MAN_TYPE nDestManType)
        {
            // Returns the first input whose destination matches, or null if there is none.
            return m_lstInput.Find(Input => Input.m_nDestManType == nDestManType);
        }

        public void PushMessage(RequestObj ResObj)
        {
            EnqueueMessage(ResObj);
        }
        public void PushMessage(EventObj EvtObj)
        {
            EnqueueMessage(EvtObj);
        }
        private void EnqueueMessage(object Msg)
        {
            lock (m_qMessage)
            {
                m_qMessage.Enqueue(Msg);
                // Wakes the message thread if it is waiting in Monitor.Wait on an empty queue.
                Monitor.PulseAll(m_qMessage);
            }
        }

        public void StartMsgThread()
        {
            lock (m_qMessage)
            {
                // The check sits under the same lock as the field, so calls from two threads
                // cannot start two threads.
                if (m_MsgThread != null)
                {
                    return;
                }
                m_MsgThread = new Thread(MsgThreadProc) { IsBackground = true, Name = m_nManType + " message thread" };
                m_MsgThread.Start();
            }
        }
        /// <summary>
        /// 메시지 스레드를 멈춘다. 이미 쌓인 메시지는 처리하고 끝나며,
        /// 폼의 스레드가 아닌 곳에서 부르면 끝날 때까지 기다린다.
        /// </summary>
        public void StopMsgThread()
        {
            Thread MsgThread;
            lock (m_qMessage)
            {
                MsgThread = m_MsgThread;
                // The thread stays until the queue is empty. Only then does it see it is no longer
                // m_MsgThread and return, so messages already queued are still handled.
                m_MsgThread = null;
                Monitor.PulseAll(m_qMessage);
            }
            // The message thread blocks in Invoke until the form's thread runs the handler, so
            // joining from the form's thread would hang. For that reason it waits only when called
            // from another thread.
            if (MsgThread != null && InvokeRequired)
            {
                MsgThread.Join();
            }
        }
        private void MsgThreadProc()
        {
            while (true)
            {
                object Msg;
                lock (m_qMessage)
                {
                    while (m_qMessage.Count == 0)
                    {
                        if (m_MsgThread != Thread.CurrentThread)
                        {
                            return;
                        }
                        Monitor.Wait(m_qMessage);
                    }
                    Msg = m_qMessage.Dequeue();
                }
                try
                {
                    // Invoke is synchronous, so messages are handled one at a time in queue order.
                    // An exception from Invoke or from a handler is logged and the loop continues.
                    Invoke(new Action(() =>
                    {
                        // Only the two PushMessage overloads enqueue, so anything that is not a
                        // RequestObj is an EventObj.
                        if (Msg is RequestObj)
                            OnResponse((RequestObj)Msg);
                        else
                            OnEvent((EventObj)Msg);
                    }));
                }
                catch (Exception ex)
                {
                    LogManager.OutputDebugString((uint)SERVICE_TYPE.LIVE_VIEWER, this, "[MSG THREAD] " + ex);
                }
            }
        }

        public virtual int OnResponse(RequestObj ResObj)
        {
            return (int)RES_CODE.SUCCESS;
        }
        public virtual int OnEvent(EventObj EvtObj)
        {
            return (int)RES_CODE.SUCCESS;
        }
        public virtual int OnMedia(MediaObj MedObj)
        {
            return (int)RES_CODE.SUCCESS;
        }
        /// <summary>
        /// This sets the status only and does not call StartMsgThread.
        /// </summary>
        public virtual int StartService()
        {
            m_nStatus = SERVICE_STATUS.SS_STARTED;
            return (int)RES_CODE.SUCCESS;
        }
        public virtual int StopService()
        {
            m_nStatus = SERVICE_STATUS.SS_STOPPED;
            return (int)RES_CODE.SUCCESS;
        }
        public virtual int AcceptInput(IManInput Input)
        {
            return (int)RES_CODE.SUCCESS;
        }
        public virtual int Request(ref RequestObj ReqObj)
        {
            return (int)RES_CODE.SUCCESS;
        }
    }
}
