namespace GooglePlayGames.BasicApi.Events {
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Event visibility.
    /// </summary>
    public enum EventVisibility {

        /// <summary>
        /// Hidden visibility.
        /// </summary>
        Hidden = 1,

        /// <summary>
        /// Revealed visibility.
        /// </summary>
        Revealed = 2,
    };

    /// <summary>
    /// Internal interface that abstracts the features implementing this interface
    /// can provide to manage events.
    /// </summary>
    public interface IEventsClient {
        /// <summary>
        /// Fetches all the events defined in the Android Developer Console.
        /// </summary>
        /// <param name="source">Data source.</param>
        /// <param name="callback">The callback to invoke when the result is ready.</param>
        void FetchAllEvents(
                        DataSource source,
                        Action<ResponseStatus, List<IEvent>> callback);

        /// <summary>
        /// Fetches a specific event with the specified <c>eventId</c>.
        /// </summary>
        /// <param name="source">Data source.</param>
        /// <param name="eventId">Event identifier.</param>
        /// <param name="callback">The callback to invoke when the result is ready.</param>
        void FetchEvent(
                        DataSource source,
                        String eventId,
                        Action<ResponseStatus, IEvent> callback);

        /// <summary>
        /// Increments the specific event with the specified <c>event</c> identifier by the
        /// specified <c>value</c>.
        /// </summary>
        /// <param name="eventId">Event identifier.</param>
        /// <param name="stepsToIncrement">The amount by which to increment 
        /// the event.</param>
        void IncrementEvent(String eventId, uint stepsToIncrement);
    }
}
