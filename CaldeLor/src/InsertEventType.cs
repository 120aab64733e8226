/*
 * Holds one InsertEventIndex value, EventType, which starts as Keyboard and is changed through the
 * base class's SetValue.
 */
using ToolLibrary;

namespace CaldeLor
{
    public class InsertEventType : NotificationBase
    {
        InsertEventIndex _eventType;
        public InsertEventIndex EventType { get => _eventType; set => SetValue(ref _eventType, value, true); }

        public InsertEventType() {
            EventType = InsertEventIndex.Keyboard;
        }

    }
}
