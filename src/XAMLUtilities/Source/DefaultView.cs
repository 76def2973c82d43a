/*
 * Three DefaultView types shorten TemplateViewBase. The two-parameter form passes the model and
 * owner types through. The one-parameter form fixes the owner type to object, and the plain form
 * also fixes the model type to object. None of them adds anything beyond constructors.
 */
using System.Windows;

namespace AlviVik.XAMLUtilities
{
    public class DefaultView<TModelType, TOwnerType> : TemplateViewBase<TModelType, TOwnerType>
        where TModelType : class
        where TOwnerType : class
    {
        public DefaultView()
            : base()
        {
        }

        public DefaultView(TModelType model)
            : base(model)
        {
        }
    }

    public class DefaultView<TModelType> : DefaultView<TModelType, object>
        where TModelType : class
    {
        public DefaultView()
            : base()
        {
        }

        public DefaultView(TModelType model)
            : base(model)
        {
        }
    }

    public class DefaultView : DefaultView<object>
    {
        public DefaultView()
            : base()
        {
        }

        public DefaultView(object model)
            : base(model)
        {
        }
    }
}
