using CoreLibrary.Utils;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Support.V7.Preferences;

namespace CoreLibrary.Controls
{
    // Кастомный класс элемента настроек приложения. Выводит и сохраняет значение в текущих единицах измерений.
    public class EditNumberAutoPreference : EditTextPreference
    {

        public EditNumberAutoPreference(System.IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public EditNumberAutoPreference(Context context) : base(context)
        {
        }

        public EditNumberAutoPreference(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public EditNumberAutoPreference(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public EditNumberAutoPreference(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        /// <summary>
        /// The stored text is in millimetres with one decimal; only the displayed text follows
        /// AppSettings.Unit. For example, stored "25.4" shows as "1.00" in inches.
        /// </summary>
        public override string Text
        {

            // Выводим значение преобразовав из мм в дюймы при необходимости.
            get => MathHelper.FormatMeasureValueAuto(MathHelper.NumberFromString(base.Text, 0.0), AppSettings.Unit);
            // Outside loading, input is read in the user's unit: "1.00" entered in inches is
            // stored as "25.4". Non-numeric input is stored as "0.0".
            set
            {

                // Если изменения происходят не из метода загрузки значений в окно настроек, преобразуем
                // в случае необходимости в мм и сохраняем. Иначе записываем как есть.
                if (!Settings.GetBoolean("set_preferences_init"))
                    base.Text = MathHelper.FormatMeasureValue(
                        MathHelper.ToMeasureValueRevert(MathHelper.NumberFromString(value, 0.0), AppSettings.Unit), MeasureUnit.Mm);
                else
                    base.Text = MathHelper.FormatMeasureValue(MathHelper.NumberFromString(value, 0.0), MeasureUnit.Mm);
            }
        }
    }
}
