using CoreLibrary.Utils;

namespace Jalbetor.Classes
{
	/// <summary>
	/// Параметры отображения А-скана
	/// </summary>
	public class AscanConfig
	{
		private int _digitalGain;
		private int _viewGate;
		
		private int _averaging = 1;
				
		public AscanConfig()
		{
			Reset();
		}

		#region PROPERTIES

		/// <summary>
		/// Clamped to 0..60 on every set, so out-of-range input is limited silently and never
		/// rejected.
		/// </summary>
		public int SoftwareGain
        {
			get { return _digitalGain; }
			set { _digitalGain = MathHelper.Clamp(value, 0, 60); }
        }

		public int AverageCount
        {
			get { return _averaging; }
			// Averaging is clamped to 1..16, so it never drops to zero.
			set { _averaging = MathHelper.Clamp(value, 1, 16); }
        }
		
		/// <summary>
		/// Алгоритм вычисления амплитуд
		/// </summary>
		public ConfigAscanAlgorithm AmplitudeAlgorithm { get; set; }

		/// <summary>
		/// Выбор строба
		/// </summary>
		public ConfigAscanStrobe StrobeSelection { get; set; }

		/// <summary>
		/// Режим отображения А-развертки
		/// </summary>
		public ConfigAscanRepresentation Representation { get; set; }
		
		/// <summary>
		/// Номер ПЭП квадро-совмещенного режима
		/// </summary>
		public int QuadroTransmitter { get; set; }
		public int SingleTransmitter { get; set; }
		
		/// <summary>
		/// Номер приемника в квадро-совмещенном режиме
		/// </summary>
		public int Receiver { get; set; } 

		/// <summary>
		/// Отображение разверток при произвольной ориентации
		/// </summary>
		public bool ArableView { get; set; }

		public bool TGCEnable { get; set; }

		public int ViewGate
        {
			get { return _viewGate; }
			// Clamped to 512..4096; Reset sets 1024.
			set { _viewGate = MathHelper.Clamp(value, 512, 4096); }
        }

		#endregion

		#region METHODS

		public void Reset()
		{
			StrobeSelection = ConfigAscanStrobe.None;
			AmplitudeAlgorithm = ConfigAscanAlgorithm.Peak;
			Representation = ConfigAscanRepresentation.Normal;
			QuadroTransmitter = 1;
			SingleTransmitter = 1;
			Receiver = 1;
			AverageCount = 1;
			SoftwareGain = 0;
			ArableView = true;
			ViewGate = 1024;
			TGCEnable = true;
		}

		#endregion
	}
}
