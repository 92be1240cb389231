/*
 * Only sets up the shared DoubleValidationRule base with the label "Dauerstufe" and the bounds
 * Dauer.MIN_DAUER and Dauer.MAX_DAUER; it adds no checks of its own.
 */
using System.Windows.Controls;
using Evdania.Kostra.Common;
using Evdania.Libs.KOSTRA2020.Core;

namespace Evdania.Kostra.AlvoRio.ValidationRules
{
    public class DauerstufenValidationRule : DoubleValidationRule
    {
        public DauerstufenValidationRule() : base(  "Dauerstufe",
                                                    Dauer.MIN_DAUER,
                                                    Dauer.MAX_DAUER) { }
    }
}
