using System;

namespace Evdania.Kostra.AlvoRio.Annotations
{
    /// <summary>
    /// Kennzeichnet die Methode, die PropertyChanged für die übergebene Eigenschaft auslöst (für die Codeanalyse).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
    {
    }
}
