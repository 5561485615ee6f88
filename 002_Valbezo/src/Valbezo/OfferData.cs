/*
 * One provider's answer to a coin check: the coins earned (0 on error), the error text (empty when
 * none) and the SDK that paid them.
 */
namespace Valbezo
{
	public class OfferData
	{
		public OfferData(int amount, string error, IAdsOfferProvider provider, string sdk)
		{
			Amount = amount;
			ErrorString = error;
			Provider = provider;
			Sdk = sdk;
		}

		public int Amount { get; private set; }
		public string ErrorString { get; private set; }
		public IAdsOfferProvider Provider { get; private set; }
		public string Sdk { get; private set; }
	}
}
