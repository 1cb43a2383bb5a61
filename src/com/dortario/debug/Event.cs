/*
 * Immutable queue item carrying one debugger notification kind to MainLoop.
 */
namespace com.dortario.debug
{
	public class Event
	{
		public Event(EventType eventType)
		{
			this.eventType = eventType;
		}

		public EventType EventType
		{
			get
			{
				return eventType;
			}
		}

		private readonly EventType eventType;
	}
}
