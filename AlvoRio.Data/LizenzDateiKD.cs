/*
 * Sets up one LizenzDatei subclass with fixed values and resolves file names against the startup
 * folder. The constructor passes the file path to the base constructor, then fills inherited
 * fields with two fixed strings, a program name, a config file name and that same path.
 * GetLizenzAssiPath overrides the base version so a given name is joined to
 * HelperClassGeneral.StartupPath. The class is internal and sealed, so only this assembly can
 * create it and nothing can derive from it.
 */
using System.IO;
using Evdania.Kostra.Common;
using Evdania.Libs.KOSTRA2020;
using DotSpatial.Data;

namespace AlvoRio.Data
{
    /// <summary>
    /// Lizenzdatei für KOSTRA2020
    /// </summary>
    internal sealed class LizenzDateiKd : LizenzDatei
    {
        
        #region Properties

		/// <summary>
		/// Holds the same text the constructor writes into m_strProgram, but the two are separate
		/// values, so changing one leaves the other as it was.
		/// </summary>
		public static string ProgramName = "ALVORIO 2020";
		/// <summary>
		/// The constructor never reads this name; whoever creates the object passes the file path
		/// in as an argument.
		/// </summary>
		public static string LicFile = "alvorio42.lic";

		#endregion

		/// <summary>
		/// Konstruktor
		/// </summary>
		public LizenzDateiKd(string strLicFile)
            : base(strLicFile)
        {
            // These inherited fields are assigned only after the base constructor has returned, so
            // code running inside the base constructor sees their earlier values, not these
            // strings.
            m_str1 = "ONMfHVDRrk/oCVkBVx8vIC7vaIF5bpAiPmHzYneFx1v51YlAvcbb0GrDMews4WaZKpKmqTxtYjtS7j7rGbDsWksWSKTAfju62QbteakrbiN2vWbQFF7Xzl4hQRGo4wBv60oESVqpCrRmB/C4Z5wl6k6KTbdpIuSdjNAx4Yeb2fsShX9yQ2eKLvDyEKCkgP9m/+EWiglP3p8fGTqf7b6vXCrHND9mjChmw0g7mPaBrTzyRz54jJJhEb5epyyN9THOsfbRuZ/wZOSEbHrBcC6mtVxRMbswCrJBvafTGS26JNIUzj3GRKlPif0r0lUhZAuCbgGEEX85Wo98TEOTujJn/eC+UBiiuQbnxSuHOH3slBYN39sCDoiVW0BCMP5eVbZyKnDk2eMZQqfvv44JebyWOAZgm980897WJgDkEdA3qyODQa/KQv2pDj8/IS3nOi42fO8VBqBJ/EL32MklJAefXZu5rpl/y7F+YJsUWPuPI20ZLWJ6dZVNyNTr7/HAWaSOEDXJuOwpttclZfP6R/Z+klBvy7RvG7dBcEiSEG7/if5MM2ux1nonJ+YGcWSjE5rv0hbGVuiz1l7s28AdLB8d/g3sTeWIKNW+/Da4/RuoWmiskHDQ+Yh/OT2Dd+OcqbpsNTlp3zFK6QW9DzWyJUKO6kHqIE0VteQZXumudOUnAnBsVXAp0mr7XHWwB2z6sGcnJmP+agnUxsqY4WCAgJksWwca04KtkEl9N1UNJQfTmBRHH5cBKREJCX2qGGDJJkHti0LFyhnZ4gd/xYdC3YbxC7irJH/jV0x6PxL1cU1dyisfgtyW+9tZh0+ZX122oMQQXahj3QawtefjEIM/XEtKYc4TfFz5Zw1jMLzrGhyGwhTkZH9WcmLJw0ETjhOKrgvztXPXNaISoIJg+sriU+CTKCEPCdchL8ktfPAnBrLA11GaKbsYfw3P0OMoYEMLfzERGvGxnA+HDr4zl5+rK7iox1P5ByGwla8Eehr9O4eQk2Lx6ueK63uaGoY4cONvYUQLQsAGzHjfPz+g/UDHvlo+zLSfCGNYsGU3PPtfPj+83ejSR0fg0Pf2V0Drm5sUEyGdP3Ex/y5c19/P5Fpt8PtIjHTmlguBC7pLHX25nJJYUiS+nbUGOrrmY+zmAeT6LO5D9mTJjIGSi+HYJ/rn4XoIKt8dKH6HuNk2UQra+2jPzcxTeAW+CmAiTViuqsWdrc38BgVcfU3JUPYEb0Y0AycUILcte232gAQ8d7zD5RcMLS7eNPHSH7TsIbquoxE8uBktDNjk6npavLnKObiAVwb2B9Uk6CDFk1iu8H8F5MB5aW4iGc72zw0xIghbcGKFjw/v+K5pHz+qUlExnm7kcUZrkWR1pKfi1LVDGd8ZGk7aUVEB/yMHGihn6CwgUjmHqoi25nk39WwvpNJ7jguDyL++qysgFSlRLrPXdiD32+Ag57fLo7LkDiXvWDyoGnnR9qFEb/+QPkTzWDW2LZPtMRPvjNb/Hnc/GoDJ2O/JmlcXfef2bhDrkK4QM0JRAi95tQMygY3XtxAaXYamKXBjNezh3lpgmMBdAFbWq/CYFLHzzsBhxYMBUAYXwBzY4ng4lzVkTVkJcEn68UmUf7NXPX2/9MZOcUrfRUfZHhu65fC2THQBu6xYkj5Yr1ILUW93LmF5z2qaHwH+/BZGo+bngOMyNCJ9WcI2ArtvG++EOP1/BnKf7hrIQyEvO/GrEhdDU4ae9Z5LwMuHMSsMQEKLoMU6Px4jIuDlptA7uw7/7hbSLrwRrg50QR/vWQut6o7oCPEyAwLTiBmYYKt8FY73YzMf8xmQwtgS5RYu8Jy1R65Nc9eRieWVqMsf+3PEykWk9mIFoVIyTFnp89PGH9oSxv9kh6ewkcU2qjAO8mUyue5ye6b3fbDlfh81+ybJhSChxSynOzOyoTzD5S6Z6y4PQGMxeh0Jjn2o6vZUhuT42mlJ5oIp+fI0S3AN3ROpT7tWNLglcgUwUkWnaAQZUagysiJbkanCVyO1Jivxot3f4TnS+l9xlmVul93/KAnrz4qXuTiLuguZ9XlTlwmgo9sHoHofSLO/2aCS+UT4epM3+Eta2JqUAtX4pFNXBrnHaclszp/DR6Cv5aH1YAMmJCu4GMknrb4MXL1l4tVBHw1MEa74MdaHPEPLT1vTQUWDWGcvYrLlof/tPepFNlnEAee2SSOKVPbT0H7VIxC7d2wN7LxewUYCwaaw2vyj1rFwhJCpouTvBUwH1bRxxtKpiQL8lK/G6ZwiXR3IrjvjkaqjosMPQfwtEEQ0mDjqErXFrTHlZmQWgg95cfApTINdqQ68CSL6/zQLgRNU8oiDpzf5uhq/AVTRFRcMbb7LmEl3OeQXTCBiDkRSg9UjJph7xcI77WMKvw==";
            m_str2 = "c7p12BVZ7Who4nayfbeLxfMN+mIYQuiysOsUfmTwWKIKWHYko5RT6sjbs27wSctK+yDEpvntK1Ivn1TRR8OnNJQB6MUWDmCSggaokwYxdOml6CC4/4lrUl/O+fbMXvTQk201SQEZECV33u9LgIMckq4/IhAZThFt7HeHHo8rbFzSAi25XmeW0oBC8xfF3Sm4LoRVlhxiOgmK+8FRDNoDlOB4tb+fFD+sZTgt4QTYOQvW2hqj4gVAyLlnRobcA7uUlzmVCq0fNqL3J5XEEOqEoTZfFIG+erAXn2SksfdSIS6XNnryi7t87dCj3OBMR4Gb/okpCNrMaaZSu7n5KJg9lnKCAe/tnmnj+P/8v7L3hyAXdwT8Y8urmGV4mPGGa4F5h9Q0Ge0RsdvvVixc4XkoW74e9EYlVdPthISKql4ckJq/IFOkoV0Gtei7+4vlaBTA9we3KqTpOaKTdnWhAILQZci0TrYQMkrXvSHkdjsntjVolXWidSkKaN7t/HVQuvRY7If4Ly7yvYdzjcZOcPlRILv8lq106n5a6/L0mJwurbYyK/Z+j2bc2wndeDqX26J7H5AvEju0FiGeCmdZi+PvktF7UJt59CFy62Q5X/y8hKK7yqwnFbqHWBGQcHM0Wvw4WEw+EF60jCs=";
			
			m_strProgram = "ALVORIO 2020";
			m_LizenzAssiConfigFile = "kd.la.config";
			// Stores, without change, the same path that was already handed to the base
			// constructor.
			m_strLicFile = strLicFile;
		}

		/// <summary>
		/// Liefert den Pfad zur lizenzertechnischen Absicherung einer Assembly
		/// </summary>
		public override string GetLizenzAssiPath(string strLizenzAssiName)
		{
			// Path.Combine inserts a separator when needed, so a startup path of C:\App and the
			// name x.dll give C:\App\x.dll. If the name is already a rooted path, Path.Combine
			// returns that name and ignores the startup path, and a null name throws
			// ArgumentNullException.
			return Path.Combine(
									HelperClassGeneral.StartupPath,
									strLizenzAssiName);
		}
	}
}
