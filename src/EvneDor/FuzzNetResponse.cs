namespace EvneDor
{
	/// <summary>
	/// An answer from the server, built from its "$classname" by FuzzNetObjectCreator. Errors are
	/// answers too (FuzzNetError).
	/// </summary>
	public class FuzzNetResponse : FuzzNetObject
	{
		public FuzzNetResponse()
		{
		}
	}
}
