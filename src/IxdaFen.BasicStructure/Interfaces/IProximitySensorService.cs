using IxdaFen.BasicStructure.Entities;
using IxdaFen.BasicStructure.Enums;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxdaFen.BasicStructure.Interfaces
{
	/// <summary>
	/// Сервис по работе с датчиком присутствия посылки
	/// </summary>
	public interface IProximitySensorService
	{
		/// <summary>
		/// Получить список всех сенсоров
		/// </summary>
		/// <returns></returns>
		Task<IEnumerable<ProximitySensor>> GetAll();

		/// <summary>
		/// Получить список датчиком не прикреплённых к ячейкам
		/// <para>Запускает процесс проверки этих датчиков</para>
		/// </summary>
		/// <returns></returns>
		Task<IEnumerable<ProximitySensorExt>> GetNotUsed();

		/// <summary>
		/// Получить список датчиков по их slaveId
		/// <para>Используется в сервисе для регистрации датчиков</para>
		/// </summary>
		/// <param name="slaveId"></param>
		/// <returns></returns>
		Task<IEnumerable<ProximitySensorExt>> GetBySlaveId(int slaveId);

		/// <summary>
		/// Получить датчик по его Id
		/// </summary>
		/// <param name="sensorId"></param>
		/// <returns></returns>
		Task<ProximitySensorExt> GetById(Guid sensorId);

		/// <summary>
		/// Получить датчик по Id ячейки, к которой он присоединён
		/// </summary>
		/// <param name="boxId">Id ячейки к которой присоединён датчик</param>
		/// <returns></returns>
		Task<ProximitySensorExt> GetByBoxId(Guid boxId);

		/// <summary>
		/// Получить датчик по Id ячейки, к которой он присоединён
		/// </summary>
		/// <param name="boxId">Id ячейки к которой присоединён датчик</param>
		/// <returns></returns>
		Task<ProximitySensorExt> GetByBoxIdWithStatuses(Guid boxId);

		/// <summary>
		/// Слушатель датчиков
		/// </summary>
		/// <param name="action">Действие - запуск или остановка</param>
		/// <param name="clearEvents">Удалить все события, что были записаны ранее</param>
		/// <returns></returns>
		Task<bool> ProximitySensorsListener(ListenerAction action, bool clearEvents = true);
	}
}
