/*
 * Controls an ultrasonic instrument over four TCP connections: command, data, button and battery.
 * StartConnection opens them in that order and stops at the first failure. FinishConnection stops
 * data and button reception, then closes every port that is open. Setter methods turn their
 * arguments into text and send them through PerformSetCommand, which runs one command-port
 * exchange at a time under a lock. The first SetMeasuringState call starts a receiver created by
 * the subclass and routes its events to abstract handlers or to the data collector. The battery
 * and diagnostic queries send a series of read commands, split each space-separated reply, and
 * return null at the first reply that does not parse.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using CommunicationShared.Constants;
using PortClientShared;

namespace CommunicationShared
{
	/// <summary>
	/// Subclasses must supply CreateReceiver and the A-scan, first-sector, linear and matrix
	/// handlers; the other receiver events have default handling here.
	/// </summary>
	public abstract class JalbetorNeoBrickBase
	{
		protected JalbetorNeoDeviceState _deviceState;
		/// <summary>
		/// Sensor-check, flatwave and chirp data from the receiver are passed straight to this
		/// collector unless a subclass overrides the sensor-check handler.
		/// </summary>
		protected JalbetorNeoDataCollector _dataCollector;

		/// <summary>
		/// Raised whenever a command or battery exchange throws. StartConnection does not raise it;
		/// it reports failure through its return value.
		/// </summary>
		public event Action ConnectionLostEvent;
		/// <summary>
		/// Carries each button-port message, decoded to text.
		/// </summary>
		public event Action<string> NewButtonMessageEvent;
		/// <summary>
		/// This event and SaveSortedDataEvent re-raise the receiver's events through OnSaveRawData
		/// and OnSaveSortedData, which StartDataReceiving subscribes.
		/// </summary>
		public event DelegateSaveRawData SaveRawDataEvent;
		public event DelegateSaveSortedData SaveSortedDataEvent;

		protected virtual void OnSaveRawData(string dataType, int dataIndex, byte[] header, byte[] data)
		{
			SaveRawDataEvent?.Invoke(dataType, dataIndex, header, data);
		}

		protected virtual void OnSaveSortedData(int dataType, int dataIndex, short[] data)
		{
			SaveSortedDataEvent?.Invoke(dataType, dataIndex, data);
		}
		/// <summary>
		/// Only stores the references; no port is opened until StartConnection.
		/// </summary>
		public JalbetorNeoBrickBase(JalbetorNeoDeviceState deviceState, JalbetorNeoDataCollector dataCollector)
		{
			_deviceState = deviceState;
			_dataCollector = dataCollector;
		}

		#region Tcp-порты
		protected PortCommander _portCommand;
        protected PortClient _portData;
        protected PortClient _portButton;
        protected PortCommander _portBattery;
        /// <summary>
        /// Taken by PerformSetCommand and PerformGetCommand so that request/response exchanges on
        /// the command port from different threads do not interleave.
        /// </summary>
        private object _commandLocker = new object();

        /// <summary>
        /// Выполняет установочную команду и проверяет её исполнение
        /// </summary>        
        protected bool PerformSetCommand(string mnemonic, string value = null)
        {
	        var command = Command.WriteCommand(mnemonic, value);
	        lock (_commandLocker)
	        {
		        try
		        {
			        // The reply is judged by IsExecuted afterwards; an unconfirmed command returns
			        // false without raising any event.
			        _portCommand.PerformCommand(command, true);
			        if (command.IsExecuted)
				        return true;
		        }
		        catch (Exception e)
		        {
			        // Any exception is treated as a lost link. Subscribers run while the lock is
			        // still held, then the method returns false.
			        ConnectionLostEvent?.Invoke();
		        }
	        }

	        return false;
        }

        /// <summary>
        /// Выполняет команду получения с прибора и возвращает содержимое ответного пакета
        /// </summary>        
        protected string PerformGetCommand(string mnemonic, string value = null)
        {
	        // The value is joined to the mnemonic with one space, so GET_CALIBR_VALUES with "3"
	        // becomes the mnemonic followed by " 3".
	        var command = Command.ReadCommand(mnemonic + (value == null ? "" : " " + value));
	        lock (_commandLocker)
	        {
		        try
		        {
			        _portCommand.PerformCommand(command, true);
			        if (command.IsExecuted)
				        return command.Value;
		        }
		        catch (Exception e)
		        {
			        ConnectionLostEvent?.Invoke();
		        }
	        }

	        // An empty string means failure. ParseInfoToString rejects it, so callers such as
	        // GetDiagnosticInfo return null.
	        return "";
        }

        /// <summary>
        /// Отправляет запрос состояния батареи
        /// </summary>        
        protected string PerformGetBattery(string mnemonic)
        {
	        // Goes over the battery port, not the command port, and is not wrapped in
	        // _commandLocker.
	        var command = Command.ReadCommand(mnemonic);
	        try
	        {
		        _portBattery.PerformCommand(command, true);
		        if (command.IsExecuted)
			        return command.Value;
	        }
	        catch (Exception e)
	        {
		        ConnectionLostEvent?.Invoke();
	        }

	        return "";
        }
		#endregion
		#region Подключение к прибору
		/// <summary>
		/// Метод установки соединения с прибором
		/// </summary>        
		public virtual bool StartConnection(string deviceAddress)
		{
			bool isOk1 = false, isOk2 = false, isOk3 = false, isOk4 = false;            

			#region Инициализация порта команд
			try
			{
				_portCommand = new PortCommander();
				// IPAddress.Parse throws on a malformed address. The catch below turns that into a
				// false result, just as it does for a failed connect.
				_portCommand.Init(IPAddress.Parse(deviceAddress), Ports.COMMAND_PORT);
				isOk1 = true;
			}
			catch (Exception e)
			{
				// A failed port is set to null so FinishConnection skips it.
				_portCommand = null;
                isOk1 = false;
			}

			// Each later port is tried only if the one before it succeeded, so ports after the
			// first failure are never attempted.
			if (isOk1)
			{ 
				#region Инициализация порта данных
				try
				{
					_portData = new PortClient();
					// Set before Init; the data port is the only one given an explicit buffer
					// size.
					_portData.BufferSize = 8192;
					_portData.Init(IPAddress.Parse(deviceAddress), Ports.DATA_PORT);
					isOk2 = true;
				}
				catch (Exception e)
				{
					_portData = null;
                    isOk2 = false;
				}
				#endregion

				if (isOk2)
				{
					#region Инициализация порта кнопки
					try
					{
						_portButton = new PortClient();
						_portButton.Init(IPAddress.Parse(deviceAddress), Ports.BUTTON_PORT);
						isOk3 = true;
					}
					catch
					{
						_portButton = null;
                        isOk3 = false;
					}
					#endregion

					if (isOk3)
					{
						#region Инициализация порта батареи
						try
						{
							_portBattery = new PortCommander();
							_portBattery.Init(IPAddress.Parse(deviceAddress), Ports.BATTERY_PORT);
							isOk4 = true;
						}
						catch
						{
							_portBattery = null;
                            isOk4 = false;
						}
						#endregion
					}
				}
			}
			#endregion

			// All four must be true. For example, if the command and data ports open but the
			// button port fails, isOk4 stays false and the result is false. The two open ports
			// stay open until FinishConnection closes them.
			var result = isOk1 & isOk2 & isOk3 & isOk4;            
			return result;
		}

		/// <summary>
		/// Метод разрыва соединения с прибором
		/// </summary>
		public void FinishConnection()
		{
			// Reception is stopped before the ports are closed, so the receiver and the button
			// handler are detached from ports that are about to be disposed.
			FinishDataReceiving();
			FinishButtonReceiving();

			// Each port is null-checked, then closed, disposed and cleared. This makes the method
			// usable after a partial connect or a repeated call.
			if (_portCommand != null)
			{
				_portCommand.Close();
                _portCommand.Dispose();
				_portCommand = null;
			}

			if (_portData != null)
			{
				_portData.Close();
				_portData.Dispose();
                _portData = null;
			}

			if (_portButton != null)
			{
				_portButton.Close();
				_portButton.Dispose();
                _portButton = null;
			}

			if (_portBattery != null)
			{
				_portBattery.Close();
				_portBattery.Dispose();
                _portBattery = null;
			}
		}
		#endregion
		#region Установочные команды на приборе

		/// <summary>
		/// Устанавливает проверку завершенности действия перехода в указанное состояние
		/// </summary>        
		protected void SetMainState(int state)
		{
			PerformSetCommand(CommandCommands.SET_MAIN_STATE, state.ToString());
		}

		/// <summary>
		/// Установка режима измерения
		/// </summary>       
		public void SetMeasuringState(int state)
		{
			// On the first call after connecting, this starts the data receiver and the button
			// subscription; later calls only send the command. FinishDataReceiving clears the
			// flag, so the next call starts reception again. Needs a successful StartConnection
			// first, because the receiver uses _portData and the button subscription uses
			// _portButton.
			if (!_dataReceiverRunning)
			{
				StartDataReceiving();
				StartButtonReceiving();
			}
			PerformSetCommand(CommandCommands.SET_MEASURING_STATE, state.ToString());
		}		

		/// <summary>
		/// Подсветка прицела
		/// </summary>        
		public void SetLaser(bool switchOn)
		{
			// The device receives the literal words ON or OFF.
			PerformSetCommand(CommandCommands.SET_LASER, switchOn ? "ON" : "OFF");
		}

		/// <summary>
		/// Мигание светодиодов
		/// </summary>       
		public void SetLedMask(int mask)
		{
			PerformSetCommand(CommandCommands.SET_LED_MASK, mask.ToString());
		}

		/// <summary>
		/// Рабочая частота в Гц
		/// </summary>        
		public void SetOperatingFreqency(int frequency)
		{
			PerformSetCommand(CommandCommands.SET_ZONDER_FREQUENCY, frequency.ToString());
		}

		/// <summary>
		/// Установка количества периодов зондирующего импульса (float)
		/// </summary>        
		public void SetPeriods(float periods)
		{
			// One decimal place with a point as the separator. For example, 2.5 is sent as
			// "2.5" under any culture.
			PerformSetCommand(CommandCommands.SET_ZONDER_PERIODS, periods.ToString("F1", CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Отключение повышения усиления
		/// </summary>        
		public void SetAmplificationOff()
		{
			// Sent as a bare mnemonic with no value; SetAmplificationOn works the same way.
			PerformSetCommand(CommandCommands.SET_AMP0);
		}

		/// <summary>
		/// Подключение повышения усиления
		/// </summary>        
		public void SetAmplificationOn()
		{
			PerformSetCommand(CommandCommands.SET_AMP20);
		}

		/// <summary>
		/// Установка значения аттенюатора
		/// </summary>        
		public void SetGain(int gain)
		{
			PerformSetCommand(CommandCommands.SET_GAIN, gain.ToString());
		}

		/// <summary>
		/// Установка ВРЧ
		/// </summary>        
		public void SetTGCx100(int tgcx100)
		{
			PerformSetCommand(CommandCommands.SET_TGC, tgcx100.ToString());
		}

		/// <summary>
		/// Установка задержки ВРЧ
		/// </summary>        
		public void SetTgcDelay(int delay)
		{
			PerformSetCommand(CommandCommands.SET_TGC_DELAY, delay.ToString());
		}
		
		/// <summary>
		/// Устанавливает режим и точность нарастающего усреднения цифровых данных A-скана (целое)
		/// </summary>        
		public void SetAscanAveraging(int averaging)
		{
			PerformSetCommand(CommandCommands.SET_AVERAGING, averaging.ToString());
		}

		#region Управление сеткой 8x4 напрямую
		/// <summary>
		/// Включение для приема/передачи АРД заданного одиночного элемента сетки 8х4 (целое)
		/// </summary>        
		public void SetSingle8x4Transmitter(int sensor)
		{
			PerformSetCommand(CommandCommands.SET_TRANSMITTER_8x4_SINGLE, sensor.ToString());
		}

		/// <summary>
		/// Включение для передачи АРД заданного элемента сетки 8х4 и четырех сенсоров около него,
		/// включение для приема выбранного и всех остальных элементов (целое)
		/// </summary>        
		public void SetQuadro8x4Transmitter(int sensor)
		{
			PerformSetCommand(CommandCommands.SET_TRANSMITTER_8x4_QUADRO, sensor.ToString());
		}

		/// <summary>
		/// Включение для передачи/приема АРД элементов сетки 8х4 с номерами sensor1 и sensor2
		/// при остальных выключенных
		/// </summary>        
		public void SetPair8x4Sensors(int sensor1, int sensor2)
		{
			// The two numbers are separated by one space. Sensors 3 and 7 are sent as "3 7".
			PerformSetCommand(CommandCommands.SET_TRANSMITTER_8x4_PAIR, sensor1.ToString() + " " + sensor2.ToString());
		}
		#endregion

		#region Управление сеткой 16x4 напрямую
		/// <summary>
		/// Включение для передачи/приема АРД заданного одиночного пассивного элемента сетки 16х4 (целое)
		/// </summary>        
		public void SetSingle16x4Transmitter(int sensor)
		{
			PerformSetCommand(CommandCommands.SET_TRANSMITTER_16x4_SINGLE, sensor.ToString());
		}

		/// <summary>
		/// Включение для передачи АРД заданного пассивного элемента сетки 16х4 и четырех пассивных сенсоров около него,
		/// включение для приема выбранного и всех остальных пассивных элементов
		/// </summary>        
		public void SetQuadro16x4Transmitter(int sensor)
		{
			PerformSetCommand(CommandCommands.SET_TRANSMITTER_16x4_QUADRO, sensor.ToString());
		}

		/// <summary>
		/// Включение для передачи/приема АРД элементов сетки 16х4 с номерами sensor1 и sensor2
		/// при остальных выключенных
		/// </summary>        
		public void SetPair16x4Sensors(int sensor1, int sensor2)
		{
			PerformSetCommand(CommandCommands.SET_TRANSMITTER_16x4_PAIR, sensor1.ToString() + " " + sensor2.ToString());
		}
		#endregion

		/// <summary>
		/// Устанавливает длину массива данных с A-сканом при получении телеметрии
		/// </summary>        
		public void SetVectorLength(int length)
		{
			PerformSetCommand(CommandCommands.SET_VECTOR_LENGTH, length.ToString());
		}
		#endregion
		#region Прием данных

		/// <summary>
		/// A new receiver is created on every StartDataReceiving call; the field is null while
		/// reception is stopped.
		/// </summary>
		protected JalbetorNeoDataReceiverBase _receiver;
		protected bool _dataReceiverRunning;

		/// <summary>
		/// Запуск получения данных
		/// </summary>        
		protected void StartDataReceiving()
		{
			_dataReceiverRunning = true;

			// The subclass decides the concrete receiver type.
			_receiver = CreateReceiver();
			// The receiver reads from this class's data port. FinishConnection closes that port,
			// not the receiver.
			_receiver.PortData = _portData;
			_receiver.SaveRawDataEvent += OnSaveRawData;
			_receiver.SaveSortedDataEvent += OnSaveSortedData;
			_receiver.AscanAnalysisFullDataReadyEvent += Receiver_AscanAnalysisFullDataReadyEvent;
			_receiver.AscanAnalysisDataReadyEvent += Receiver_AscanAnalysisDataReadyEvent;
			_receiver.AscanDiagnosticDataReadyEvent += Receiver_AscanDiagnosticDataReadyEvent;
			_receiver.FirstSectorBlockReceivedEvent += Receiver_FirstSectorBlockReceivedEvent;
			_receiver.LinearDataReadyEvent += Receiver_LinearDataReadyEvent;
			_receiver.MatrixDataReadyEvent += Receiver_MatrixDataReadyEvent;
			_receiver.SensorCheckDataReadyEvent += Receiver_SensorCheckDataReadyEvent;
			_receiver.FlatwaveDataReadyEvent += Receiver_FlatwaveDataReadyEvent;
			_receiver.ChirpDataReadyEvent += Receiver_ChirpDataReadyEvent;
			// Started only after all handlers are attached, so events from the first received data
			// have subscribers.
			_receiver.StartReceiving();
		}

		protected void FinishDataReceiving()
		{
			_dataReceiverRunning = false;

			if (_receiver != null)
			{
				// Stopped first, then every handler is detached so the old receiver keeps no
				// reference to this object. Setting the field to null makes the next start build a
				// fresh receiver.
				_receiver.StopReceiving();
				_receiver.SaveRawDataEvent -= OnSaveRawData;
				_receiver.SaveSortedDataEvent -= OnSaveSortedData;
				_receiver.AscanAnalysisFullDataReadyEvent -= Receiver_AscanAnalysisFullDataReadyEvent;
				_receiver.AscanAnalysisDataReadyEvent -= Receiver_AscanAnalysisDataReadyEvent;
				_receiver.AscanDiagnosticDataReadyEvent -= Receiver_AscanDiagnosticDataReadyEvent;
				_receiver.FirstSectorBlockReceivedEvent -= Receiver_FirstSectorBlockReceivedEvent;
				_receiver.LinearDataReadyEvent -= Receiver_LinearDataReadyEvent;
				_receiver.MatrixDataReadyEvent -= Receiver_MatrixDataReadyEvent;
				_receiver.SensorCheckDataReadyEvent -= Receiver_SensorCheckDataReadyEvent;
				_receiver.FlatwaveDataReadyEvent -= Receiver_FlatwaveDataReadyEvent;
				_receiver.ChirpDataReadyEvent -= Receiver_ChirpDataReadyEvent;

				_receiver = null;
			}
		}

		protected abstract JalbetorNeoDataReceiverBase CreateReceiver();

		/// <summary>
		/// Does nothing by default; subclasses override it when they use full analysis A-scans.
		/// </summary>
		protected virtual void Receiver_AscanAnalysisFullDataReadyEvent(short[] data)
		{
		}

		protected abstract void Receiver_AscanAnalysisDataReadyEvent(short[] data);

		protected abstract void Receiver_AscanDiagnosticDataReadyEvent(short[] data);

		protected virtual void Receiver_SensorCheckDataReadyEvent(short[] data)
		{
			// Virtual so a subclass can process sensor-check data differently; by default it goes
			// straight to the collector.
			_dataCollector.SetSensorCheckData(data);  
		}

		protected abstract void Receiver_FirstSectorBlockReceivedEvent();

		protected abstract void Receiver_LinearDataReadyEvent(short[] speedData, short[] rawData);
		protected abstract void Receiver_MatrixDataReadyEvent(short[] speedData, short[] rawData);

		/// <summary>
		/// Private, so flatwave and chirp data always go to the collector unchanged.
		/// </summary>
		private void Receiver_FlatwaveDataReadyEvent(short[] data)
		{
			_dataCollector.SetFlatwaveData(data);
		}

		private void Receiver_ChirpDataReadyEvent(short[] data)
		{
			_dataCollector.SetChirpData(data);
		}

		#endregion		
		#region Работа с кнопками
		/// <summary>
		/// Запуск приема сигналов с кнопки
		/// </summary>		
		protected void StartButtonReceiving()
		{
			// Each call adds another subscription. SetMeasuringState calls this only when
			// reception is not running, which keeps a single subscription.
			_portButton.TcpDataReceived += PortButton_TcpDataReceived;
		}

		/// <summary>
		/// Завершение приема сигналов с кнопки
		/// </summary>		
		protected void FinishButtonReceiving()
		{
			if (_portButton != null)
				_portButton.TcpDataReceived -= PortButton_TcpDataReceived;
		}

		/// <summary>
		/// Получение сообщения о действии с кнопкой
		/// </summary>        
		private void PortButton_TcpDataReceived(byte[] message)
		{			
			// Encoding.Default is the system ANSI code page on .NET Framework and UTF-8 on .NET
			// Core and later.
			var str = System.Text.Encoding.Default.GetString(message);
			NewButtonMessageEvent?.Invoke(str);
		}

		/// <summary>
		/// Отправка сообщения на внешнее устройство
		/// </summary>        
		public void SendButtonMessage(string message)
		{
			// The whole message is used as a command mnemonic with no value and goes out on the
			// command port, not the button port.
			PerformSetCommand(message);
		}
		#endregion
		#region Получение телеметрии платы питания

		/// <summary>
		/// Запрос состояния батареи
		/// </summary>        
		/// <returns></returns>
		public BatteryInfo GetBatteryInfo()
		{
			// Filled by nine battery-port requests. Most replies give a left and a right value;
			// the status reply gives three.
			var result = new BatteryInfo();

			var str = "";
			str = PerformGetBattery(BatteryCommands.GET_STATUS);
			// Each reply must have at least the stated number of integer tokens. The first reply
			// that fails returns null, and any fields already filled are discarded. For example, a
			// status reply of "1 2" has only two of the three tokens and gives null.
			if (!ParseInfoToInt(str, 3, out var vs))
				return null;
			result.Status = vs[0];
			result.ConditionLeft = vs[1];
			result.ConditionRight = vs[2];

			str = PerformGetBattery(BatteryCommands.GET_SAFETY);
			if (!ParseInfoToInt(str, 2, out vs))
				return null;
			result.SafetyLeft = vs[0];
			result.SafetyRight = vs[1];

			str = PerformGetBattery(BatteryCommands.GET_LEVEL);
			if (!ParseInfoToInt(str, 2, out vs))
				return null;
			result.LevelLeft = vs[0];
			result.LevelRight = vs[1];

			str = PerformGetBattery(BatteryCommands.GET_AVERAGE_CURRENT);
			if (!ParseInfoToInt(str, 2, out vs))
				return null;
			result.CurrentLeft = vs[0];
			result.CurrentRight = vs[1];

			str = PerformGetBattery(BatteryCommands.GET_REMAINING_CAPACITY);
			if (!ParseInfoToInt(str, 2, out vs))
				return null;
			result.RemainingCapacityLeft = vs[0];
			result.RemainingCapacityRight = vs[1];

			str = PerformGetBattery(BatteryCommands.GET_REMAINING_CHARGING_TIME);
			if (!ParseInfoToInt(str, 2, out vs))
				return null;
			result.ChargingTimeLeft = vs[0];
			result.ChargingTimeRight = vs[1];

			str = PerformGetBattery(BatteryCommands.GET_CHARGE_CAPACITY);
			if (!ParseInfoToInt(str, 2, out vs))
				return null;
			result.ChargeCapacityLeft = vs[0];
			result.ChargeCapacityRight = vs[1];

			str = PerformGetBattery(BatteryCommands.GET_DESIGN_CAPACITY);
			if (!ParseInfoToInt(str, 2, out vs))
				return null;
			result.DesignCapacityLeft = vs[0];
			result.DesignCapacityRight = vs[1];

			str = PerformGetBattery(BatteryCommands.GET_TEMPERATURE);
			if (!ParseInfoToInt(str, 2, out vs))
				return null;
			result.TemperatureLeft = vs[0];
			result.TemperatureRight = vs[1];

			return result;
		}

		/// <summary>
		/// Получение диагностических данных
		/// </summary>        
		/// <returns></returns>
		public DiagnosticInfo GetDiagnosticInfo()
		{			
			// Sends ten fixed queries plus 32 calibration queries on the command port. The first
			// malformed reply returns null.
			var result = new DiagnosticInfo();
			var str = "";

			// Состояние цепей АРД
			str = PerformGetCommand(CommandCommands.GET_AV_ERROR);
			if (!ParseInfoToString(str, 1, out var vs))
				return null;
			// The device reports error flags, so the stored state is inverted: a reply of NO means
			// no error, and AVState becomes true.
			var bav = ConvertToBool(vs[0]);
			if (!bav.HasValue)
				return null;
			result.AVState = !bav.Value;

			// Состояние ВВ
			str = PerformGetCommand(CommandCommands.GET_HV_ERROR);
			if (!ParseInfoToString(str, 1, out vs))
				return null;
			var bhv = ConvertToBool(vs[0]);
			if (!bhv.HasValue)
				return null;
			result.HVState = !bhv.Value;

			// Время запаздывания АРД
			str = PerformGetCommand(CommandCommands.GET_AV_TIMES);
			if (!ParseInfoToString(str, 2, out vs))
				return null;
			// Times, voltages, currents, temperatures and calibration values are kept as the raw
			// reply tokens and are not parsed into numbers.
			result.AVPlusStartTime_ms = vs[0];
			result.AVMinusStartTime_ms = vs[1];

			// Время запаздывания ВВ            
			str = PerformGetCommand(CommandCommands.GET_HV_TIMES);
			if (!ParseInfoToString(str, 2, out vs))
				return null;
			result.HVPlusStartTime_ms = vs[0];
			result.HVMinusStartTime_ms = vs[1];

			// Состояние схем контроля напряжений
			str = PerformGetCommand(CommandCommands.GET_INA_STATE);
			if (!ParseInfoToString(str, 3, out vs))
				return null;
			// All three tokens must be exactly YES or NO; any other token returns null.
			var values = vs.Select(x => ConvertToBool(x)).ToList();
			if (values.Any(x => !x.HasValue))
				return null;
			result.INACommonState = values[0].Value;
			result.INA1State = values[1].Value;
			result.INA2State = values[2].Value;

			// Напряжения ВВ и токи
			str = PerformGetCommand(CommandCommands.GET_INA_VALUES);
			if (!ParseInfoToString(str, 4, out vs))
				return null;
			result.INA1Voltage_mV = vs[0];
			result.INA1Current_mA = vs[1];
			result.INA2Voltage_mV = vs[2];
			result.INA2Current_mA = vs[3];

			// Температура FPGA
			str = PerformGetCommand(CommandCommands.GET_FPGA_TEMPERATURE);
			if (!ParseInfoToString(str, 1, out vs))
				return null;
			result.FPGATemperature_cg = vs[0];

			// Температура на плате АРД
			str = PerformGetCommand(CommandCommands.GET_BOARD_TEMPERATURE);
			if (!ParseInfoToString(str, 1, out vs))
				return null;
			result.BoardTemperature_cg = vs[0];

			// Состояние автоматической калибровки диапазонов
			str = PerformGetCommand(CommandCommands.GET_CALIBR_ERROR);
			if (!ParseInfoToString(str, 1, out vs))
				return null;
			var cal = ConvertToBool(vs[0]);
			if (!cal.HasValue)
				return null;
			result.CalibrationState = !cal.Value;

			// Количество каналов с результатами калибровки диапазонов
			str = PerformGetCommand(CommandCommands.GET_CALIBR_COUNT);
			if (!ParseInfoToString(str, 1, out vs))
				return null;
			result.CalibrationCount = vs[0];

			// Always queries channels 0 to 31, whatever CalibrationCount says. Each reply needs
			// six tokens: min and max for each of the three ranges.
			for (int i = 0; i < 32; i++)
			{
				str = PerformGetCommand(CommandCommands.GET_CALIBR_VALUES, i.ToString());
				if (!ParseInfoToString(str, 6, out vs))
					return null;

				result.CalibrationMin_31[i] = vs[0];
				result.CalibrationMax_31[i] = vs[1];
				result.CalibrationMin_13[i] = vs[2];
				result.CalibrationMax_13[i] = vs[3];
				result.CalibrationMin_m5[i] = vs[4];
				result.CalibrationMax_m5[i] = vs[5];
			}

			return result;
		}

		/// <summary>
		/// Проверка возможности преобразования ответа команды на целые числа
		/// </summary>        
		protected bool ParseInfoToInt(string str, int n, out List<int> v)
		{
			// v stays null when the reply does not split into enough tokens, and it holds a
			// partial list when a later token fails to parse.
			v = null;
			if (!ParseInfoToString(str, n, out var vs))
				return false;

			v = new List<int>();

			// Only the first n tokens are checked; extra tokens are ignored. "12 -5 x" with n = 2
			// gives [12, -5]. "1  2" (two spaces) splits into "1", "", "2", so the empty token
			// makes the result false.
			for (int i = 0; i < n; i++)
			{
				string s = vs[i];
				if (string.IsNullOrEmpty(s))
					return false;
				if (int.TryParse(s, out var val))
					v.Add(val);
				else return false;
			}

			return true;
		}

		/// <summary>
		/// Проверка на корректность разбиения ответа команды
		/// </summary>        
		protected bool ParseInfoToString(string str, int n, out List<string> v)
		{
			v = null;
			if (string.IsNullOrEmpty(str))
				return false;
			// Splits on single spaces only, so doubled or leading spaces produce empty tokens that
			// still count toward the length. "A B C" with n = 2 gives ["A", "B"].
			string[] vals = str.Split(' ');
			if (vals.Length < n)
				return false;

			v = new List<string>();

			for (int i = 0; i < n; i++)
			{
				v.Add(vals[i]);
			}

			return true;
		}

		/// <summary>
		/// Метод, возвращающий bool значения из части информации, полученной с прибора (string)
		/// </summary>        
		/// <returns></returns>
		protected bool? ConvertToBool(string str)
		{
			// Matching is exact and case-sensitive. "yes" or " YES" gives null, which the
			// diagnostic queries treat as a failed reply.
			if (str == "YES")
				return true;
			if (str == "NO")
				return false;
			return null;
		}
		#endregion
		#region Команды для полей 8 бит

		/// <summary>
		/// Задание коэффициентов в области комплементарного кода (startInd 0-255, count 0-256, symbols - коэфф. -127 до 127)
		/// </summary>        
		public void SetChirpValues(int startInd, int count, string symbols)
		{
			// symbols is appended as given. startInd 0, count 3 and "1 -1 1" are sent as "0 3 1 -1
			// 1". The ranges in the summary are not checked here.
			PerformSetCommand(CommandCommands.SET_CHIRP_VALUES, startInd.ToString() + " " + count.ToString() + " " + symbols);
		}

		/// <summary>
		/// Обнуление коэффициентов в области комплементарного кода (startInd 0-255, count 0-256)
		/// </summary>        
		public void SetChirpClear(int startInd, int count)
		{
			// Sends the start index and count separated by a space, for example "10 20".
			PerformSetCommand(CommandCommands.Set_CHIRP_CLEAR, startInd.ToString() + " " + count.ToString());
		}
		#endregion
	}
}
