/*
 * Declares four delegate signatures for media converter progress, stop, start and error
 * notifications, each receiving the sender and its matching event-args type.
 */
using HDX4MediaConverter2Lib;

namespace MediaConverterWrapper
{
	public delegate void MediaConverterProgressEventHandler (object sender, MediaConverterProgressEventArgs e);

	public delegate void MediaConverterStopEventHandler (object sender, MediaConverterStopEventArgs e);

	public delegate void MediaConverterStartEventHandler (object sender, MediaConverterStartEventArgs e);

	public delegate void MediaConverterErrorEventHandler (object sender, MediaConverterErrorEventArgs e);
}
