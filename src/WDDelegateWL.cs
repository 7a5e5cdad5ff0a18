/*
 * Lets a VM method, set by AttachWL as object and method pointers, handle .NET events.
 * AddHandlerToEvent finds a named event by reflection and subscribes whatever GetDelegate returns.
 * When the event fires, ExecuteDelegateEvents loads the sender and arguments into Module1's shared
 * pending call list, runs the method in the global VM context and empties the list.
 */
using System;
using System.Reflection;
using VM.Externe;

namespace WLangage.Runtime
{
	public partial class CWDDelegateWL
	{
		private IntPtr m_nObjectID;

		private IntPtr m_nMethodID;

		static CWDDelegateWL()
		{
			CModuleInit.CheckInit();
		}

		public void AttachWL(IntPtr nObjectID, IntPtr nMethodID)
		{
			m_nObjectID = nObjectID;
			m_nMethodID = nMethodID;
		}

		public void AddHandlerToEvent(object EventSource, string sEvent)
		{
			if (EventSource.GetType() == null)
			{
				return;
			}
			EventInfo @event = EventSource.GetType().GetEvent(sEvent);
			if (@event == null)
			{
				return;
			}
			// The base GetDelegate returns null, so unless a subclass overrides it nothing is
			// subscribed; a missing event name also returns quietly.
			object @delegate = GetDelegate();
			if (@delegate != null)
			{
				@event.AddEventHandler(EventSource, (System.Delegate)@delegate);
			}
		}

		public virtual object GetDelegate(string sTypeDelegate)
		{
			object obj = GetDelegate();
			if (obj == null)
			{
				obj = System.Delegate.CreateDelegate(Type.GetType(sTypeDelegate, true), this, "fWLDelegate");
			}
			return obj;
		}

		public virtual object GetDelegate()
		{
			return null;
		}

		protected void Enter()
		{
		}

		protected void PrepareAppel(int nNbrParam)
		{
			LiaisonInstance.PrepareAppel();
		}

		protected void AddParam(object oVal)
		{
			LiaisonInstance.AddParam(oVal);
		}

		protected void ExecuteDelegateEvents(object src, EventArgs args)
		{
			PrepareAppel(2);
			AddParam(src);
			AddParam(args);
			ExecuteDelegate(null);
		}

		unsafe protected object ExecuteDelegate(Type p_return_type)
		{
			Module1.ExecuteVM(Module1.GetVMContext(Module1.vmLink), m_nMethodID.ToPointer(), m_nObjectID.ToPointer(), Module1.pendingCallParameters);
			// The return slot is read only when a type is given, and before TermineAppel clears
			// the shared list.
			object result = (p_return_type != null) ? Marshalling.GetValeurRetour(Module1.pendingCallParameters, p_return_type, (IVMExterne*)Module1.vmLink) : null;
			LiaisonInstance.TermineAppel();
			return result;
		}

		protected void Exit()
		{
		}
	}
}
