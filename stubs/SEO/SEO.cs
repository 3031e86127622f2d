// Stand-in for the Server Extension Objects type library of the SMTP service (seo.dll, interop SEO): the
// event manager and binding interfaces that 017's CustomInstaller calls to bind its SMTP sink. There is
// no SMTP service here, so the event manager has no registered source types: SourceTypes.Item gives null.
using System.Collections;

namespace SEO
{
	public class CEventManager
	{
		public IEventSourceTypes SourceTypes
		{
			get { return new EventSourceTypes(); }
		}

		private class EventSourceTypes : IEventSourceTypes
		{
			public object Item(object sourceType)
			{
				return null;
			}
		}
	}

	public interface IEventSourceTypes
	{
		object Item(object sourceType);
	}

	public interface IEventSourceType
	{
		IEnumerable Sources { get; }
	}

	public interface IEventSource
	{
		string DisplayName { get; }
		object GetBindingManager();
	}

	public interface IEventBindingManager
	{
		object get_Bindings(string eventType);
	}

	public interface IEventBindings : IEnumerable
	{
		int Count { get; }
		IEventBinding Add(string strBinding);
		void Remove(ref object binding);
	}

	public interface IEventBinding
	{
		object ID { get; }
		string DisplayName { get; }
		void let_DisplayName(string displayName);
		void let_SinkClass(string sinkClass);
		IEventPropertyBag SourceProperties { get; }
		void Save();
	}

	public interface IEventPropertyBag
	{
		object Item(ref object propertyDesired);
		void Add(string name, ref object value);
	}
}
