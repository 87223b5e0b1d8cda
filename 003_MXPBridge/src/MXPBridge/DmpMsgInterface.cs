/*
 * Declares an internal interface with a single parameterless void method.
 */
namespace MXPBridge
	{
	#region Interface cs

	internal interface DmpMsgInterface
		{
		void SampleMethod();
		}

	#endregion
	}
