using CoreLibrary.Utils;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Support.V7.Preferences;

namespace CoreLibrary.Controls
{
    // Кастомный класс элемента настроек приложения. Выводит и сохраняет значение в текущих единицах измерений.
    public class EditReverseNumberAutoPreference : EditTextPreference
    {

        public EditReverseNumberAutoPreference(System.IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public EditReverseNumberAutoPreference(Context context) : base(context)
        {
        }

        public EditReverseNumberAutoPreference(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public EditReverseNumberAutoPreference(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public EditReverseNumberAutoPreference(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        /// <summary>
        /// Converts the opposite way to EditNumberAutoPreference. In inches, the stored number is
        /// multiplied by 25.4 for display and divided by 25.4 on save. For example, entering "25.4"
        /// stores "1.0" and shows "25.40".
        /// </summary>
        public override string Text
        {

            // Выводим значение преобразовав из дюймов в мм при необходимости.
            get
            {
                var number = MathHelper.NumberFromString(base.Text, 0.0);
                if (AppSettings.Unit == MeasureUnit.Inch) number = MathHelper.InchToMm(number);
                // In inches the display has two decimals; in millimetres it has one.
                return MathHelper.FormatMeasureValue(number, AppSettings.Unit);
            }
            // The stored text always has one decimal, whatever the unit, and non-numeric input
            // becomes "0.0".
            set
            {

                // Если изменения происходят не из метода загрузки значений в окно настроек, преобразуем
                // в случае необходимости в дюймы и сохраняем. Иначе записываем как есть.
                if (!Settings.GetBoolean("set_preferences_init"))
                {
                    var number = MathHelper.NumberFromString(value, 0.0);
                    if (AppSettings.Unit == MeasureUnit.Inch) number = MathHelper.MmToInch(number);
                    base.Text = MathHelper.FormatMeasureValue(number, MeasureUnit.Mm);
                }
                else
                    base.Text = MathHelper.FormatMeasureValue(MathHelper.NumberFromString(value, 0.0), MeasureUnit.Mm);
            }
        }
    }
}
