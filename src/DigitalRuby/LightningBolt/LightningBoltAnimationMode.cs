/*
 * Declares four animation modes, from none to ping-pong, as plain enum values.
 */
namespace DigitalRuby.LightningBolt
{
	public enum LightningBoltAnimationMode
	{
		None,
		Random,
		Loop,
		PingPong
	}
}
