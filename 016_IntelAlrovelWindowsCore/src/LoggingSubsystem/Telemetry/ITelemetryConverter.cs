using System;
using System.Collections.Generic;
using Intel.Alrovel.Common.Telemetry;
using Intel.Alrovel.Windows.Core.LoggingAndTelemetry.Telemetry;

namespace Intel.Alrovel.Windows.Core.LoggingSubsystem.Telemetry
{
    /// <summary>
    /// Converts telemetry entities from the database into a json
    /// </summary>
    public interface ITelemetryConverter
    {

        /// <summary>
        /// Build a telemetry json containing the metadata from a collection of telemetry entities.
        /// </summary>
        /// <param name="entityCollection">The entity collection.</param>
        /// <param name="session">The session.</param>
        /// <param name="telemetryEvent">The telemetry event.</param>
        /// <exception cref="ArgumentNullException"><paramref name="entityCollection" /> is <c>null</c>.</exception>
        TelemetryJson ConvertMetadataCollection(List<TelemetryEntity> entityCollection, Session session, TelemetryEvent telemetryEvent);

        /// <summary>
        /// Build a telemetry json containing the metadata from a collection of telemetry entities.
        /// </summary>
        /// <param name="entityCollection">The entity collection.</param>
        /// <param name="session">The session.</param>
        /// <exception cref="ArgumentNullException"><paramref name="entityCollection" /> is <c>null</c>.</exception>
        TelemetryJson ConvertFileSharedSummation(List<TelemetryEntity> entityCollection, Session session);

        /// <summary>
        /// Sums up the collection of usage telemetry events and generates a telemetry json representing aggregated
        /// unique user passcodes and hostnames.
        /// </summary>
        /// <param name="entityCollection">The entity collection.</param>
        /// <param name="session">The session.</param>
        /// <param name="telemetryEvent">The telemetry event.</param>
        /// <exception cref="ArgumentNullException"><paramref name="entityCollection" /> is <c>null</c>.</exception>
        TelemetryJson ConvertUsage(List<TelemetryEntity> entityCollection, Session session, TelemetryEvent telemetryEvent);

        /// <summary>
        /// Sums up the collection of telemetry events and generates a telemetry json.
        /// </summary>
        /// <param name="entityCollection">The entity collection.</param>
        /// <param name="session">The session.</param>
        /// <param name="telemetryEvent">The telemetry event.</param>
        /// <exception cref="ArgumentNullException"><paramref name="entityCollection" /> is <c>null</c>.</exception>
        TelemetryJson ConvertSummation(List<TelemetryEntity> entityCollection, Session session, TelemetryEvent telemetryEvent);

        /// <summary>
        /// Sums up the collection of peer to peer telemetry events and generates a telemetry json.
        /// </summary>
        /// <param name="entityCollection">The entity collection.</param>
        /// <param name="session">The session.</param>
        /// <exception cref="ArgumentNullException"><paramref name="entityCollection" /> is <c>null</c>.</exception>
        TelemetryJson ConvertPeerToPeerSummation(List<TelemetryEntity> entityCollection, Session session);

        /// <summary>
        /// Sums up the collection of user connected telemetry events and generates a telemetry json.
        /// </summary>
        /// <param name="entityCollection">The entity collection.</param>
        /// <param name="session">The session.</param>
        /// <exception cref="ArgumentNullException"><paramref name="entityCollection" /> is <c>null</c>.</exception>
        TelemetryJson ConvertUserConnectedSummation(List<TelemetryEntity> entityCollection, Session session);

        /// <summary>
        /// Sums up the collection of Plugin telemetry events and generates a telemetry json.
        /// </summary>
        /// <param name="entityCollection">The entity collection.</param>
        /// <param name="session">The session.</param>
        /// <exception cref="ArgumentNullException"><paramref name="entityCollection" /> is <c>null</c>.</exception>
        TelemetryJson ConvertPluginsUsed(List<TelemetryEntity> entityCollection, Session session);

        /// <summary>
        /// Sums up the collection of Moderation telemetry events and generates a telemetry json
        /// containing the passcode of the user
        /// </summary>
        /// <param name="entityCollection">The entity collection.</param>
        /// <param name="session">The session.</param>
        /// <exception cref="ArgumentNullException"><paramref name="entityCollection" /> is <c>null</c>.</exception>
        TelemetryJson ConvertModeration(List<TelemetryEntity> entityCollection, Session session);

        /// <summary>
        /// Sums up the collection of Connection telemetry events and generates a telemetry json
        /// containing the name of the hub host
        /// </summary>
        /// <param name="entityCollection">The entity collection.</param>
        /// <param name="session">The session.</param>
        /// <param name="telemetryEvent">The telemetry event.</param>
        /// <exception cref="ArgumentNullException"><paramref name="entityCollection" /> is <c>null</c>.</exception>
        TelemetryJson ConvertConnection(List<TelemetryEntity> entityCollection, Session session, TelemetryEvent telemetryEvent);
    }
}
