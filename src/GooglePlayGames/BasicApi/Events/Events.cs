/*
 * Defines event visibility values and the client contract for fetching all events, or one by id,
 * from a chosen data source with results delivered through callbacks.
 */
namespace GooglePlayGames.BasicApi.Events {
    /// The visibility of an event to other players
    public enum EventVisibility {
        /// <summary>
        /// The event is not visible on the quest UI (unless it is part of a visible quest)
        /// </summary>
        Hidden = 1,
        /// <summary>
        /// The event is visible on the quest UI (if not part of a hidden quest).
        /// </summary>
        Revealed = 2
    }

    public interface IEventsClient {
        void FetchAllEvents(DataSource source, System.Action<ResponseStatus, System.Collections.Generic.List<IEvent>> callback);

        void FetchEvent(DataSource source, string eventId, System.Action<ResponseStatus, IEvent> callback);

        /// <summary>
        /// The step count is unsigned, so a negative increment cannot be passed.
        /// </summary>
        void IncrementEvent(string eventId, uint stepsToIncrement);
    }
}
