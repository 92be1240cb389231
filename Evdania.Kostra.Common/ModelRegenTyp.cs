/*
 * Fixed set of model rain types, each an instance that carries its display name. The private
 * constructor keeps any other values from being created outside the class. Equality and hashing
 * use the name text, so two instances with the same name compare equal.
 */
namespace Evdania.Kostra.Common
{
    public class ModelRegenTyp
    {
        public static ModelRegenTyp EulerTyp1 = new ModelRegenTyp("Euler Typ 1");
        public static ModelRegenTyp EulerTyp2 = new ModelRegenTyp("Euler Typ 2");
        public static ModelRegenTyp Sonderform = new ModelRegenTyp("Sonderform");
        public static ModelRegenTyp DVWK = new ModelRegenTyp("DVWK");

        /// <summary>
        /// Lists all four types; the NO_CUSTOM list leaves out Sonderform.
        /// </summary>
        public static ModelRegenTyp[] DEFAULT_MODELLREGENTYPEN_41 = new[] {EulerTyp1, EulerTyp2, Sonderform, DVWK};
        public static ModelRegenTyp[] DEFAULT_MODELLREGENTYPEN_41_NO_CUSTOM = new[] { EulerTyp1, EulerTyp2, DVWK };

        private string _typ;
 
        private ModelRegenTyp(string typ)
        {
            _typ = typ;
        }

        public override string ToString()
        {
            return _typ;
        }

        protected bool Equals(ModelRegenTyp other)
        {
            return _typ == other._typ;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // An object of a different runtime type is never equal, even when it has the same
            // name.
            if (obj.GetType() != GetType()) return false;
            return Equals((ModelRegenTyp) obj);
        }

        public override int GetHashCode()
        {
            return (_typ != null ? _typ.GetHashCode() : 0);
        }
    }
}
