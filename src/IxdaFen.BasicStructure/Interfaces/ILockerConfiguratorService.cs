using IxdaFen.BasicStructure.Entities;
using Mint.Hardware.Devices.Entities;
using Mint.Hardware.Locks.Enums;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxdaFen.BasicStructure.Interfaces
{
	/// <summary>
	/// Сервис конфигуратора:
	/// <para>получение список доступных портов</para>
	/// <para>конфигурирвание и преконфигурирование контроллеров, если необходимо - создание ячеек с замками в БД</para>
	/// </summary>
	public interface ILockerConfiguratorService
	{
		/// <summary>
		/// Получить доступные порты для связи с контроллерами
		/// </summary>
		/// <returns></returns>
		Task<IEnumerable<string>> GetAvailablePorts();

		/// <summary>
		/// Ручная конфигурация. 
		/// </summary>
		/// <param name="portName">Имя порта</param>
		/// <param name="slaveId">Адрес контроллера который необходимо сконфигурировать</param>
		/// <param name="baudRate">Скорость порта</param>
		/// <returns></returns>
		Task<bool> ConfigurationBySlaveId(string portName, int slaveId, int baudRate = 115200);

		/// <summary>
		/// Авто конфигурация.
		/// <para>Автоматически прочитает SlaveID со всех контроллеров и присвоит им новые.</para>
		/// </summary>
		/// <param name="portName">Имя порта</param>
		/// <param name="baudRate">Скорость порта</param>
		/// <param name="communicationType">Переферия (ModbusTCP или ModbusRTU)</param>
		/// <param name="maxSlaveId">Максимальный slaveId который может быть</param>
		/// <param name="readTimeOutMilliseconds">Таймаут чтения</param>
		/// <param name="writeTimeOutMilliseconds">Таймаут записи</param>
		/// <returns></returns>
		Task<bool> AutoConfiguration(string portName, int baudRate = 115200, CommunicationTypeEnum communicationType = CommunicationTypeEnum.ModbusRTU, int maxSlaveId = 240, int readTimeOutMilliseconds = 200, int writeTimeOutMilliseconds = 200);

		/// <summary>
		/// Авто конфигурация и создание структуры стеков и ячеек.
		/// <para>Автоматически прочитает SlaveID со всех контроллеров и присвоит им новые.</para>
		/// </summary>
		/// <param name="portName">Имя порта</param>
		/// <param name="baudRate">Скорость порта</param>
		/// <param name="communicationType">Переферия (ModbusTCP или ModbusRTU)</param>
		/// <param name="maxSlaveId">Максимальный slaveId который может быть</param>
		/// <param name="readTimeOutMilliseconds">Таймаут чтения</param>
		/// <param name="writeTimeOutMilliseconds">Таймаут записи</param>
		/// <returns></returns>
		Task<bool> AutoConfigurationAndCreateBoxes(string portName, int baudRate = 115200, CommunicationTypeEnum communicationType = CommunicationTypeEnum.ModbusRTU, int maxSlaveId = 240, int readTimeOutMilliseconds = 200, int writeTimeOutMilliseconds = 200, List<BoxesStack> templateStructure = null);

		/// <summary>
		/// Попытка получить модель ID поставщика конкретного контроллера
		/// <para>Перебираются все адреса в обратном поряде от 240 вниз</para>
		/// <para>Перед этим запрашивается HoldRegister[1] - модель</para>
		/// </summary>
		/// <param name="portName">Имя порта</param>
		/// <returns></returns>
		Task<IEnumerable<InfoModel>> TryReadSlaveIdController(string portName);

		/// <summary>
		/// Попытка получить модель ID поставщика конкретного замка
		/// <para>Перебираются все адреса в обратном поряде от 240 вниз</para>
		/// <para>Ищет конкретный SlaveId среди всех и получает информацию</para>
		/// </summary>
		/// <param name="portName">Имя порта</param>
		/// <param name="slaveId">SlaveId для поиска</param>
		/// <returns></returns>
		Task<InfoModel> TryReadSlaveIdController(string portName, int slaveId);

		/// <summary>
		/// Получить информацию о конктроллере
		/// </summary>
		/// <param name="portName">Имя порта</param>
		/// <param name="slaveId">SlaveId контроллера к которому необходимо подключиться</param>
		/// <returns></returns>
		Task<InfoModel> GetInfoModel(string portName, int slaveId);

		/// <summary>
		/// Единоразовая операция при смене конфигурации компьютера
		/// <para>Присваиание имени порта всем замкам, находящимся в БД</para>
		/// </summary>
		/// <param name="portName"></param>
		/// <returns></returns>
		Task<bool> ChangeConfigurationPort(string portName);

		/// <summary>
		/// Переконфигурировать модули системы что бы каждый TemplateId совпадал с Number
		/// </summary>
		/// <returns></returns>
		Task<bool> RegenerateStructureIds();
	}
}
