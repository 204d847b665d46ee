using System;
using System.Collections.Generic;

namespace GooglePlayGames.BasicApi.Events
{
    /// <summary>
    /// The event visibility
    /// </summary>
    /// <remarks>
    /// Most client-side access only cares about events in "revealed" state. "Hidden" state events are not normally seen by clients.
    /// </remarks>
    public enum EventVisibility
    {
        /// <summary> Event is hidden on game server and not normally seen by clients.
        /// <remarks>
        /// <para>
        /// Typically used if the game would like to create events that are not yet revealed to the player. 
        /// In this case, visibility would be changed to <see cref="EventVisibility.Revealed"/> via developer configuration tools.
        /// </para>
        /// <para>This usage scenario is currently not supported by the API and can only be achieved using admin tools.</para>
        /// </remarks>
        /// </summary>
        Hidden = 1,

        /// <summary> Event is revealed and is typically seen by player if associated with a game object
        /// </summary>
        Revealed = 2,
    }

    /// <summary>
    /// The Events client interface
    /// </summary>
    public interface IEventsClient
    {
        /// <summary>
        /// Fetches a list of all events on this game.
        /// </summary>
        /// <remarks>This method can result in accessing the network</remarks>
        /// <param name="source">The source to fetch the event data from.</param>
        /// <param name="callback">The callback to call when the data is ready (or timed out). </param>
        void FetchAllEvents(DataSource source, Action<ResponseStatus, List<IEvent>> callback);

        /// <summary>
        /// Fetches an event with the specified identifier.
        /// </summary>
        /// <remarks>This method can result in accessing the network</remarks>
        /// <param name="source">The source to fetch the event data from.</param>
        /// <param name="eventId">Event ID.</param>
        void FetchEvent(DataSource source, string eventId, Action<ResponseStatus, IEvent> callback);

        /// <summary>
        /// Increment the event corresponding to the specified <c>eventId</c>,
        /// by the specified number of steps.
        /// The given step count must be greater than zero.
        /// </summary>
        /// <param name="eventId">Event ID.</param> 
        /// <param name="stepsToIncrement">Steps to increment.</param>
        void IncrementEvent(string eventId, uint stepsToIncrement);
    }
}
