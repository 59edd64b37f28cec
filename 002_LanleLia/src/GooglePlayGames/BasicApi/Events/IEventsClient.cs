namespace GooglePlayGames.BasicApi.Events
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Basic representation of an EventsClient.
    /// </summary>
    public interface IEventsClient
    {
        /// <summary>
        /// Fetches all events
        /// </summary>
        void FetchAllEvents(
            DataSource source,
            Action<ResponseStatus, List<IEvent>> callback);

        /// <summary>
        /// Fetches the event with the specified id.
        /// </summary>
        void FetchEvent(
            DataSource source,
            string eventId,
            Action<ResponseStatus, IEvent> callback);

        /// <summary>
        /// Increments the event counter by a specified amount.
        /// </summary>
        void IncrementEvent(string eventId, uint stepsToIncrement);
    }
}
