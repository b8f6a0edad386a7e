/*
 * A Prism pub/sub event that carries an Exception for LoggingModule to log.
 */
using System;
using Prism.Events;

namespace JALMERA.Logging.Events;

public sealed class LogExceptionEvent : PubSubEvent<Exception>
{
}
