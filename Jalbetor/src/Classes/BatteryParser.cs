/*
 * Turns raw status records from up to two power units, MasterInfo and SlaveInfo, into display
 * values: per-pack errors, charge level, time left, adapter and charging flags, charging time,
 * wear level and a temperature text. A caller sets one or both BatteryInfo properties and then
 * calls the public Parse(). Parse() runs the private static Parse(BatteryInfo) on each non-null
 * record, then copies or merges the results into the public properties. Each record describes a
 * left and a right pack. Status bits decide which packs are usable, and only usable packs feed the
 * Compute helpers. AdapterConnected, ChargingMaster, ChargingSlave and IsCharging are recomputed
 * on every read from the stored flags.
 */
using System;
using System.Linq;
using CoreLibrary.Utils;
using CommunicationShared;

namespace Jalbetor.Classes
{
	/// <summary>
	/// Логика отображения состояния батареи.
	/// </summary>
    public class BatteryParser
    {
		#region CONSTANTS

		/// <summary>
		/// Аккумулятор обнаружен.
		/// </summary>
		private const int STATUS_ACCUM_LEFT_DETECTED = 0x0001 << 8;
		private const int STATUS_ACCUM_LEFT_ERROR = 0x0002 << 8;
		private const int STATUS_ACCUM_LEFT_WARNING = 0x0004 << 8;
		private const int STATUS_ACCUM_LEFT_SAFETY = 0x0008 << 8;
		/// <summary>
		/// Right-pack flags use the left layout moved up four bits, so the left flags sit in
		/// 0x0100–0x0800 of the status word and the right flags in 0x1000–0x8000.
		/// </summary>
		private const int STATUS_ACCUM_RIGHT_DETECTED = STATUS_ACCUM_LEFT_DETECTED << 4;
		private const int STATUS_ACCUM_RIGHT_ERROR = STATUS_ACCUM_LEFT_ERROR << 4;
		private const int STATUS_ACCUM_RIGHT_WARNING = STATUS_ACCUM_LEFT_WARNING << 4;
		private const int STATUS_ACCUM_RIGHT_SAFETY = STATUS_ACCUM_LEFT_SAFETY << 4;

		/// <summary>
		/// (bit 0x0008) Подключен адаптер питания
		/// </summary>
		private const int CONDITION_IS_POWER_ADAPTER = 0x0008;
		/// <summary>
		/// (bit 0x0080) Режим подзаряда
		/// </summary>
		private const int CONDITION_CHARGE_DONE = 0x0080;

		#endregion

		#region FIELDS AND PROPERTIES

		/// <summary>
		/// Тип ошибки АКБ
		/// </summary>
		public enum ErrorEnum
        {
			/// <summary>
			/// The check order in Parse(BatteryInfo) decides which value a pack gets: NotFound,
			/// then CellError, then a warning code, then a safety code. None means the pack was
			/// detected with none of those flags set.
			/// </summary>
			None,
			NotFound,
			CellError,
			LowTemperature,
			HighTemperature,
			UnknownWarning,
			Overdischarge,
			Overcharge,
			CellExchange,
			UknonwSafty
        };

		/// <summary>
		/// Сторона
		/// </summary>
		public enum PositionEnum
        {
			Left,
			Right
        };

		/// <summary>
		/// Either record may be null; Parse() treats a null record as an absent unit and zeroes
		/// that unit's outputs.
		/// </summary>
		public BatteryInfo MasterInfo { get; set; }
		public BatteryInfo SlaveInfo { get; set; }

		public ErrorEnum ErrorMasterLeft { get; set; }
		public ErrorEnum ErrorMasterRight { get; set; }
		public ErrorEnum ErrorSlaveLeft { get; set; }
		public ErrorEnum ErrorSlaveRight { get; set; }

		/// <summary>
		/// Level and TimeLeft hold the combined figures: the value of the single present unit, or
		/// the smaller of the two when both are present.
		/// </summary>
		public int LevelMaster { get; set; }
		public int LevelSlave { get; set; }
		public int Level { get; set; }

		public int TimeLeftMaster { get; set; }
		public int TimeLeftSlave { get; set; }
		public int TimeLeft { get; set; }

		public bool AdapterConnectedMaster { get; set; }
		public bool AdapterConnectedSlave { get; set; }
		public bool AdapterConnected { get { return (AdapterConnectedMaster || AdapterConnectedSlave); } }

		public bool ChargingDoneMaster { get; set; }
		public bool ChargingDoneSlave { get; set; }
		/// <summary>
		/// Charging means an adapter was seen and the done bit is not set. After Parse() runs with
		/// no records, both flags are false, so these read false.
		/// </summary>
		public bool ChargingMaster { get { return (AdapterConnectedMaster && (!ChargingDoneMaster)); } }
		public bool ChargingSlave { get { return (AdapterConnectedSlave && (!ChargingDoneSlave)); } }
		public bool IsCharging { get { return (ChargingMaster || ChargingSlave); } }

		public int ChargingTimeMaster { get; set; }
		public int ChargingTimeSlave { get; set; }
		public int ChargingTime { get; set; }

		public int WearLevelMaster { get; set; }
		public int WearLevelSlave { get; set; }

		/// <summary>
		/// Holds the text of the single present unit, a "MASTER: …; SLAVE: …" join when both are
		/// present, or an empty string when neither is.
		/// </summary>
		public string Temperature { get; set; }

		#endregion

		#region CONSTRUCTOR

		/// <summary>
		/// Until Parse() runs, every numeric property is 0, errors are None and Temperature is
		/// null.
		/// </summary>
		public BatteryParser()
        {
			MasterInfo = null;
			SlaveInfo = null;
        }

		#endregion

		#region METHODS

		public void Parse()
        {
			// With no records, every output is reset, so values from an earlier call do not
			// linger.
			if (MasterInfo == null && SlaveInfo == null)
			{
				ErrorMasterLeft = ErrorEnum.None;
				ErrorMasterRight = ErrorEnum.None;
				ErrorSlaveLeft = ErrorEnum.None;
				ErrorSlaveRight = ErrorEnum.None;
				LevelMaster = 0;
				LevelSlave = 0;
				Level = 0;
				TimeLeftMaster = 0;
				TimeLeftSlave = 0;
				TimeLeft = 0;
				AdapterConnectedMaster = false;
				AdapterConnectedSlave = false;
				ChargingDoneMaster = false;
				ChargingDoneSlave = false;
				ChargingTimeMaster = 0;
				ChargingTimeSlave = 0;
				ChargingTime = 0;
				WearLevelMaster = 0;
				WearLevelSlave = 0;
				Temperature = "";

				return;
			}

			// Slave only: the master fields are zeroed and the combined fields take the slave's
			// values unchanged.
			if (MasterInfo == null)
			{
				BatteryResult resSlave = Parse(SlaveInfo);
				
				ErrorMasterLeft = ErrorEnum.None;
				ErrorMasterRight = ErrorEnum.None;
				ErrorSlaveLeft = resSlave.ErrorLeft;
				ErrorSlaveRight = resSlave.ErrorRight;
				LevelMaster = 0;
				LevelSlave = resSlave.Level;
				Level = resSlave.Level;
				TimeLeftMaster = 0;
				TimeLeftSlave = resSlave.TimeLeft;
				TimeLeft = resSlave.TimeLeft;
				AdapterConnectedMaster = false;
				AdapterConnectedSlave = resSlave.AdapterConnected;
				ChargingDoneMaster = false;
				ChargingDoneSlave = resSlave.ChargingDone;
				ChargingTimeMaster = 0;
				ChargingTimeSlave = resSlave.ChargingTime;
				ChargingTime = resSlave.ChargingTime;
				WearLevelMaster = 0;
				WearLevelSlave = resSlave.WearLevel;
				Temperature = resSlave.Temperature;

				return;
			}

			if (SlaveInfo == null)
			{
				BatteryResult resMaster = Parse(MasterInfo);

				ErrorMasterLeft = resMaster.ErrorLeft;
				ErrorMasterRight = resMaster.ErrorRight;
				ErrorSlaveLeft = ErrorEnum.None;
				ErrorSlaveRight = ErrorEnum.None;
				LevelMaster = resMaster.Level;
				LevelSlave = 0;
				Level = resMaster.Level;
				TimeLeftMaster = resMaster.TimeLeft;
				TimeLeftSlave = 0;
				TimeLeft = resMaster.TimeLeft;
				AdapterConnectedMaster = resMaster.AdapterConnected;
				AdapterConnectedSlave = false;
				ChargingDoneMaster = resMaster.ChargingDone;
				ChargingDoneSlave = false;
				ChargingTimeMaster = resMaster.ChargingTime;
				ChargingTimeSlave = 0;
				ChargingTime = resMaster.ChargingTime;
				WearLevelMaster = resMaster.WearLevel;
				WearLevelSlave = 0;
				Temperature = resMaster.Temperature;

				return;
			}

			BatteryResult resM = Parse(MasterInfo);
			BatteryResult resS = Parse(SlaveInfo); 

			ErrorMasterLeft = resM.ErrorLeft;
			ErrorMasterRight = resM.ErrorRight;
			ErrorSlaveLeft = resS.ErrorLeft;
			ErrorSlaveRight = resS.ErrorRight;
			LevelMaster = resM.Level;
			LevelSlave = resS.Level;
			// The weaker unit sets the shown level and time left: levels 80 and 45 give 45.
			Level = Math.Min(resM.Level, resS.Level);
			TimeLeftMaster = resM.TimeLeft;
			TimeLeftSlave = resS.TimeLeft;
			TimeLeft = Math.Min(resM.TimeLeft, resS.TimeLeft);
			AdapterConnectedMaster = resM.AdapterConnected;
			AdapterConnectedSlave = resS.AdapterConnected;
			ChargingDoneMaster = resM.ChargingDone;
			ChargingDoneSlave = resS.ChargingDone;
			ChargingTimeMaster = resM.ChargingTime;
			ChargingTimeSlave = resS.ChargingTime;

			// Only units with an adapter seen count here, and when both have one the longer wait
			// is shown. A unit's time is already 0 unless it has an adapter and is not done, so a
			// finished unit contributes 0.
			ChargingTime = 0;
			if (AdapterConnectedMaster && AdapterConnectedSlave)
				ChargingTime = Math.Max(ChargingTimeMaster, ChargingTimeSlave);
			else if (AdapterConnectedMaster)
				ChargingTime = ChargingTimeMaster;
			else if (AdapterConnectedSlave)
				ChargingTime = ChargingTimeSlave;

			WearLevelMaster = resM.WearLevel;
			WearLevelSlave = resS.WearLevel;
			
			Temperature = "MASTER: " + resM.Temperature + "; SLAVE: " + resS.Temperature;
		}

		/// <summary>
		/// Decodes one record. Status bits give each pack's error and validity. Level, current,
		/// capacities, condition bits, charging time, wear level and temperature are then merged
		/// over the valid packs only.
		/// </summary>
		private static BatteryResult Parse(BatteryInfo bi)
        {
			int status = bi.Status; // Current status bits

			bool accumLeftDetected = ((status & STATUS_ACCUM_LEFT_DETECTED) == STATUS_ACCUM_LEFT_DETECTED); // (bit 0x00000100) ACCUM.LEFT detected
			bool accumLeftError = ((status & STATUS_ACCUM_LEFT_ERROR) == STATUS_ACCUM_LEFT_ERROR); // (bit 0x00000200) ACCUM.LEFT error
			bool accumLeftWarning = ((status & STATUS_ACCUM_LEFT_WARNING) == STATUS_ACCUM_LEFT_WARNING); // (bit 0x00000400) ACCUM.LEFT warning
			bool accumLeftSafety = ((status & STATUS_ACCUM_LEFT_SAFETY) == STATUS_ACCUM_LEFT_SAFETY); // (bit 0x00000800) ACCUM.LEFT safety
			bool accumRightDetected = ((status & STATUS_ACCUM_RIGHT_DETECTED) == STATUS_ACCUM_RIGHT_DETECTED); // (bit 0x00001000) ACCUM.RIGHT detected
			bool accumRightError = ((status & STATUS_ACCUM_RIGHT_ERROR) == STATUS_ACCUM_RIGHT_ERROR); // (bit 0x00002000) ACCUM.RIGHT error
			bool accumRightWarning = ((status & STATUS_ACCUM_RIGHT_WARNING) == STATUS_ACCUM_RIGHT_WARNING); // (bit 0x00004000) ACCUM.RIGHT warning
			bool accumRightSafety = ((status & STATUS_ACCUM_RIGHT_SAFETY) == STATUS_ACCUM_RIGHT_SAFETY); // (bit 0x00008000) ACCUM.RIGHT safety

			// Because the checks run in priority order, a missing pack reports NotFound whatever
			// other bits are set. Warning detail is read from the condition word, and safety
			// detail from the safety word, only when no higher check matched.
			ErrorEnum errorLeft = ErrorEnum.None;
			if (!accumLeftDetected)
				errorLeft = ErrorEnum.NotFound;
			else if (accumLeftError)
				errorLeft = ErrorEnum.CellError;
			else if (accumLeftWarning)
				errorLeft = GetWarningError(bi.ConditionLeft);
			else if (accumLeftSafety)
				errorLeft = GetSafetyError(bi.SafetyLeft);
			
			ErrorEnum errorRight = ErrorEnum.None;
			if (!accumRightDetected)
				errorRight = ErrorEnum.NotFound;
			else if (accumRightError)
				errorRight = ErrorEnum.CellError;
			else if (accumRightWarning)
				errorRight = GetWarningError(bi.ConditionRight);
			else if (accumRightSafety)
				errorRight = GetSafetyError(bi.SafetyRight);

			// A pack is valid when it is detected and its error bit is clear; warning and safety
			// flags do not exclude it. Example: status 0x0100 | 0x1000 | 0x2000 leaves the left
			// pack valid and the right pack invalid.
			bool leftValid = accumLeftDetected && !accumLeftError;
			bool rightValid = accumRightDetected && !accumRightError;

			int level = ComputeLevel(leftValid, rightValid, bi.LevelLeft, bi.LevelRight);
			int current = ComputeCurrent(leftValid, rightValid, bi.CurrentLeft, bi.CurrentRight);
			int timeLeft = ComputeCapacity(leftValid, rightValid, bi.RemainingCapacityLeft, bi.RemainingCapacityRight);
			// Remaining time is computed only for a negative (discharging) current: capacity 2000
			// with current -1000 gives -2000*60/-1000 = 120. A zero or positive current yields
			// int.MaxValue, which Math.Min in Parse() passes over when the other unit has a finite
			// figure.
			int timeLeftMins = (current < 0) ?  -timeLeft * 60 / current : int.MaxValue;

			int conditionLeft = bi.ConditionLeft;
			int conditionRight = bi.ConditionRight;

			bool leftIsPower = ((conditionLeft & CONDITION_IS_POWER_ADAPTER) == CONDITION_IS_POWER_ADAPTER);
			bool rightIsPower = ((conditionRight & CONDITION_IS_POWER_ADAPTER) == CONDITION_IS_POWER_ADAPTER);

			// When both packs are valid, an adapter bit on either one is enough.
			bool powerSrc = false;
			if (leftValid && rightValid)
				powerSrc = leftIsPower | rightIsPower;
			else if (leftValid)
				powerSrc = leftIsPower;
			else if (rightValid)
				powerSrc = rightIsPower;

			bool leftIsChargeDone = ((conditionLeft & CONDITION_CHARGE_DONE) == CONDITION_CHARGE_DONE);
			bool rightIsChargeDone = ((conditionRight & CONDITION_CHARGE_DONE) == CONDITION_CHARGE_DONE);

			// Charging counts as done only when every valid pack reports done. If no pack is
			// valid, both this flag and the adapter flag stay false.
			bool chargingDone = false;
			if (leftValid && rightValid)
				chargingDone = leftIsChargeDone & rightIsChargeDone;
			else if (leftValid)
				chargingDone = leftIsChargeDone;
			else if (rightValid)
				chargingDone = rightIsChargeDone;

			// The value is the longer of the valid packs' charging times, or 0 when no adapter is
			// seen or charging is done.
			int chargingTime = ((powerSrc && !chargingDone) ? ComputeMax(leftValid, rightValid, bi.ChargingTimeLeft, bi.ChargingTimeRight) : 0);
			int chargeCapacity = ComputeCapacity(leftValid, rightValid, bi.ChargeCapacityLeft, bi.ChargeCapacityRight);
			int designCapacity = ComputeCapacity(leftValid, rightValid, bi.DesignCapacityLeft, bi.DesignCapacityRight);
			// Wear is charge capacity as a percentage of design capacity over the valid packs:
			// 4400 of 5000 gives 88. A zero design capacity, including the case of no valid pack,
			// gives 0.
			int wearLevel = (designCapacity != 0) ? 100 * chargeCapacity / designCapacity : 0;
			// Integer division truncates toward zero, so the +5 rounds to the nearest step when
			// the result is positive. Example: raw 2982 gives (2982+5-2732)/10 = 25. An invalid
			// pack shows 0.
			int temperatureLeft = (leftValid) ? (bi.TemperatureLeft + 5 - 2732) / 10 : 0;
			int temperatureRight = (rightValid) ? (bi.TemperatureRight + 5 - 2732) / 10 : 0;

			string temperature = string.Format("temp_battery_left_centigrades: {0}, temp_battery_right_centigrades: {1}",
					temperatureLeft,
					temperatureRight);

			return new BatteryResult
			{
				ErrorLeft = errorLeft,
				ErrorRight = errorRight,
				Level = level,
				TimeLeft = timeLeftMins,
				AdapterConnected = powerSrc,
				ChargingDone = chargingDone,
				ChargingTime = chargingTime,
				WearLevel = wearLevel,
				Temperature = temperature
			};
		}

		/// <summary>
		/// Результат обработки состояния АКБ
		/// </summary>
		private struct BatteryResult
        {
			public ErrorEnum ErrorLeft;
			public ErrorEnum ErrorRight;

			public int Level;

			public int TimeLeft;

			public bool AdapterConnected;
			public bool ChargingDone;

			public int ChargingTime;

			public int WearLevel;

			public string Temperature;
		}

		/// <summary>
		/// Получить информацию об ошибке АКБ
		/// </summary>
		/// <param name="iCondition">Состояние АКБ</param>
		/// <returns></returns>
		private static ErrorEnum GetWarningError(int iCondition)
        {
			// Only the low three bits of the condition word are read; codes 1–5 and 7 become
			// UnknownWarning.
			int code = iCondition & 7;
			switch (code)
			{
				case 0: // (bit 0x0007) Температура низкая
					return ErrorEnum.LowTemperature;
				case 6: // (bit 0x0007) Температура высокая
					return ErrorEnum.HighTemperature;
				default:
					return ErrorEnum.UnknownWarning;
			}
		}

		/// <summary>
		/// Получить описание ошибки СМБ
		/// </summary>
		/// <param name="iSafetyStatus">Код СМБ</param>
		/// <returns></returns>
		private static ErrorEnum GetSafetyError(int iSafetyStatus)
        {
			// Only the low two bits are read; code 0 maps to UknonwSafty even though the safety
			// flag was set.
			int code = iSafetyStatus & 3;
			switch (code)
			{
				case 1:
					return ErrorEnum.Overdischarge;
				case 2:
					return ErrorEnum.Overcharge;
				case 3:
					return ErrorEnum.CellExchange;
				default:
					return ErrorEnum.UknonwSafty;
			}
		}

		/// <summary>
		/// Посчитать уровень заряда
		/// </summary>
		/// <param name="bLeftValid"></param>
		/// <param name="bRightValid"></param>
		/// <param name="iLeftLevel"></param>
		/// <param name="iRightLevel"></param>
		/// <returns></returns>
		private static int ComputeLevel(bool bLeftValid, bool bRightValid, int iLeftLevel, int iRightLevel)
        {
			// Two valid levels are averaged with integer division, so 80 and 61 give 70. The
			// result is clamped to 0–100, and no valid pack gives 0.
			int level = 0;

			if (bLeftValid & bRightValid)
			{
				level = (iLeftLevel + iRightLevel) / 2;
			}
			else if (bLeftValid)
			{
				level = iLeftLevel;
			}
			else if (bRightValid)
			{
				level = iRightLevel;
			}

			return MathHelper.Clamp(level, 0, 100);
		}

		/// <summary>
		/// Посчитать емкость батареи
		/// </summary>
		/// <param name="bLeftValid"></param>
		/// <param name="bRightValid"></param>
		/// <param name="iLeftCapacity"></param>
		/// <param name="iRightCapacity"></param>
		/// <returns></returns>
		private static int ComputeCapacity(bool bLeftValid, bool bRightValid, int iLeftCapacity, int iRightCapacity)
        {
			// The capacities of two valid packs are summed, so 1200 and 1300 give 2500; no valid
			// pack gives 0. The same merge serves remaining, charge and design capacity.
			int capacity = 0;

			if (bLeftValid & bRightValid)
			{
				capacity = iLeftCapacity + iRightCapacity;
			}
			else if (bLeftValid)
			{
				capacity = iLeftCapacity;
			}
			else if (bRightValid)
			{
				capacity = iRightCapacity;
			}

			return capacity;
		}

		/// <summary>
		/// Посчитать ток
		/// </summary>
		/// <param name="bLeftValid"></param>
		/// <param name="bRightValid"></param>
		/// <param name="iLeftCurrent"></param>
		/// <param name="iRightCurrent"></param>
		/// <returns></returns>
		private static int ComputeCurrent(bool bLeftValid, bool bRightValid, int iLeftCurrent, int iRightCurrent)
        {
			// Currents are summed in the same way as capacities, and the sign of the sum decides
			// whether a remaining time is computed.
			int current = 0;

			if (bLeftValid & bRightValid)
			{
				current = iLeftCurrent + iRightCurrent;
			}
			else if (bLeftValid)
			{
				current = iLeftCurrent;
			}
			else if (bRightValid)
			{
				current = iRightCurrent;
			}

			return current;
		}

		/// <summary>
		/// Посчитать максимальное значение
		/// </summary>
		/// <param name="bLeftValid"></param>
		/// <param name="bRightValid"></param>
		/// <param name="iLeftValue"></param>
		/// <param name="iRightValue"></param>
		/// <returns></returns>
		private static int ComputeMax(bool bLeftValid, bool bRightValid, int iLeftValue, int iRightValue)
        {
			// Used for charging time: the larger of two valid values, else the single valid one,
			// else 0.
			int value = 0;

			if (bLeftValid & bRightValid)
			{
				value = Math.Max(iLeftValue, iRightValue);
			}
			else if (bLeftValid)
			{
				value = iLeftValue;
			}
			else if (bRightValid)
			{
				value = iRightValue;
			}

			return value;
		}

		#endregion
    }
}
