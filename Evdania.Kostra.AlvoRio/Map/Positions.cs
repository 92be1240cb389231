/*
 * Maps each Bundesland value to a fixed rectangular extent, returned as a new NetTopologySuite
 * Envelope on every call, so a caller can change the result without affecting later calls. Values
 * without a case give null instead of an exception, so callers must check for null before using
 * the extent.
 */
using AlvoRio.Data;
using NetTopologySuite.Geometries;

namespace Evdania.Kostra.AlvoRio.Map
{
    public class Positions
    {
        /// <summary>
        /// Each Envelope is built as (minimum x, maximum x, minimum y, maximum y), and in every
        /// case below the first number of each pair is the smaller one. The coordinates are fixed
        /// constants, so changing an extent means editing the matching case here.
        /// </summary>
        public static Envelope GetBundeslandEnv(Bundesland bl)
        {
            switch (bl)
            {
                case Bundesland.Brandenburg:
                    return new Envelope(4405711, 4650880, 3145365, 3390134);
                case Bundesland.Saarland:
                    return new Envelope(4057347, 4132366, 2892721, 2951767);
                case Bundesland.Berlin:
                    return new Envelope(4531016, 4576615, 3253840, 3290732);
                case Bundesland.Bremen:
                    return new Envelope(4219589, 4253416, 3323042, 3390011);
                case Bundesland.Hamburg:
                    return new Envelope(4217243, 4342658, 3365254, 3429667);
                case Bundesland.SchleswigHolstein:
                    return new Envelope(4181795, 4406347, 3361482, 3551469);
                case Bundesland.Niedersachsen:
                    return new Envelope(4095861, 4428272, 3131633, 3421456);
                case Bundesland.NordrheinWestfalen:
                    return new Envelope(4031306, 4283908, 3029594, 3270096);
                case Bundesland.RheinlandPfalz:
                    return new Envelope(4042743, 4212804, 2874148, 3094718);
                case Bundesland.Hessen:
                    return new Envelope(4161531, 4337499, 2920896, 3172048);
                case Bundesland.BadenWürttemberg:
                    return new Envelope(4133987, 4357524, 2715905, 2964401);
                case Bundesland.Bayern:
                    return new Envelope(4247646, 4603535, 2684066, 3050339);
                case Bundesland.Sachsen:
                    return new Envelope(4453637, 4672547, 3009230, 3178883);
                case Bundesland.Sachsen_Anhalt:
                    return new Envelope(4359521, 4541217, 3094182, 3327212);
                case Bundesland.Thüringen:
                    return new Envelope(4312298, 4507595, 3010538, 3171263);
                case Bundesland.MecklenburgVorpommern:
                    return new Envelope(4360476, 4614845, 3334432, 3514127);
            }

            // Any enum value not handled above ends up here. There is no default branch that
            // throws, so null is the only sign that a state has no extent.
            return null;
        }
    }
}
