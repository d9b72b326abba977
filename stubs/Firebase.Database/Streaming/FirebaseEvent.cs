// Stands in for FirebaseDatabase.net's Firebase.Database.Streaming types (package not served).
namespace Firebase.Database.Streaming
{
    public enum FirebaseEventType
    {
        InsertOrUpdate,
        Delete
    }

    public class FirebaseEvent<T> : FirebaseObject<T>
    {
        public FirebaseEventType EventType { get; }

        internal FirebaseEvent(string key, T obj, FirebaseEventType eventType) : base(key, obj)
        {
            EventType = eventType;
        }
    }
}
