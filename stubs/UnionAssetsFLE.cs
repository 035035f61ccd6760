// Stand-in for Union Assets' event dispatcher (UnionAssets.FLE), the base of the Android plug-in's managers.
using System;
using System.Collections.Generic;

namespace UnionAssets.FLE {

	public delegate void EventHandlerFunction ();
	public delegate void DataEventHandlerFunction (CEvent e);

	public class CEvent {
		public string name;
		public object data;

		public CEvent (string name, object data) {
			this.name = name;
			this.data = data;
		}
	}

	public class EventDispatcher {
		private readonly Dictionary<string, List<Delegate>> listeners = new Dictionary<string, List<Delegate>>();

		public void addEventListener (string eventName, EventHandlerFunction handler) {
			Add(eventName, handler);
		}

		public void addEventListener (string eventName, DataEventHandlerFunction handler) {
			Add(eventName, handler);
		}

		public void removeEventListener (string eventName, DataEventHandlerFunction handler) {
			Remove(eventName, handler);
		}

		// Runs over a copy of the listeners, so a handler may remove itself.
		public void dispatch (string eventName, object data = null) {
			List<Delegate> list;
			if (!listeners.TryGetValue(eventName, out list)) {
				return;
			}
			CEvent e = new CEvent(eventName, data);
			foreach (Delegate handler in list.ToArray()) {
				if (handler is EventHandlerFunction) {
					((EventHandlerFunction)handler)();
				} else {
					((DataEventHandlerFunction)handler)(e);
				}
			}
		}

		internal void ClearListeners () {
			listeners.Clear();
		}

		private void Add (string eventName, Delegate handler) {
			List<Delegate> list;
			if (!listeners.TryGetValue(eventName, out list)) {
				list = new List<Delegate>();
				listeners[eventName] = list;
			}
			list.Add(handler);
		}

		private void Remove (string eventName, Delegate handler) {
			List<Delegate> list;
			if (listeners.TryGetValue(eventName, out list)) {
				list.Remove(handler);
			}
		}
	}
}
