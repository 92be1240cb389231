/*
 * Hands out one shared KOSTRA2020 instance, created on first access; the lock makes concurrent
 * first calls still create only one.
 */
using Evdania.Kostra.AlvoRio.Properties;
using Evdania.Libs.KOSTRA2020;
using Evdania.Libs.KOSTRA2020.Core;

namespace Evdania.Kostra.AlvoRio
{
	class KOSTRARegistry
	{
		static object _lockObject = new object();

		static Evdania.Libs.KOSTRA2020.KOSTRA2020 instance;

		public static Evdania.Libs.KOSTRA2020.KOSTRA2020 Instance
		{
			get
			{
				lock (_lockObject)
				{
					if (instance == null)
					{
						instance = new Evdania.Libs.KOSTRA2020.KOSTRA2020(); 
					}

					return instance;
				}
			}
		}
	}
}
