/*
 * Declares call states, event causes and greeting kinds, each defaulting to its zero-valued first
 * member.
 */
namespace Independentsoft.Exchange.UnifiedMessaging
{
public enum CallState
{
Idle = 0,
Connecting = 1,
Alerted = 2,
Connected = 3,
Disconnected = 4,
Incoming = 5,
Transferring = 6,
Forwarding = 7
}

public enum EventCause
{
None = 0,
UserBusy = 1,
NoAnswer = 2,
Other = 3
}

public enum GreetingType
{
Default = 0,
OutOfOffice = 1
}
}
