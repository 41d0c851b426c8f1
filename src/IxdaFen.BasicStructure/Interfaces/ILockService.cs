using IxdaFen.BasicStructure.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;

namespace IxdaFen.BasicStructure.Interfaces
{
	/// <summary>
	/// Lock control and lookup. Both open overloads default numberAttempts to 3: Open addresses a
	/// lock by Guid, while OpenAsync takes the Lock entity itself. Controller link state is
	/// reported by Guid through the two Action callbacks.
	/// </summary>
	public interface ILockService
	{
		/// <summary>
		/// Событие при ошибке связи с контроллером
		/// <para>Если ошибка наступает - необходимо не использовать контроллер для предоставления услуги, 
		/// до того как не будет исправлена ошибка</para>
		/// </summary>
		Action<Guid> OnControllerNotWorks { get; set; }

		/// <summary>
		/// Событие при исправлении ошибки связи с контроллером
		/// </summary>
		Action<Guid> OnControllerWorks { get; set; }

		/// <summary>
		/// Команда на открытие замка
		/// </summary>
		/// <param name="lockId"></param>
		/// <param name="numberAttempts">Количество попыток</param>
		/// <returns></returns>
		Task<bool> Open(Guid lockId, int numberAttempts = 3);

		/// <summary>
		/// Команда на открытие замка
		/// </summary>
		/// <param name="_lock"></param>
		/// <param name="numberAttempts">Количество попыток</param>
		/// <returns></returns>
		Task<bool> OpenAsync(Lock _lock, int numberAttempts = 3);

		/// <summary>
		/// Получить весь список замков
		/// </summary>
		/// <returns></returns>
		Task<IEnumerable<Lock>> GetLockList();

		/// <summary>
		/// Получить список не используемых замков
		/// <para>Запускает процесс проверки этих замков</para>
		/// </summary>
		/// <returns></returns>
		Task<IEnumerable<LockExt>> GetNotUsedLockList();

		/// <summary>
		/// Takes the same LockExt sequence type that GetNotUsedLockList returns, so that list can
		/// be passed straight back.
		/// </summary>
		Task<bool> SaveNotUsedLocks(IEnumerable<LockExt> unusedLocks);

		Task<bool> LockStatusListenerStart();

		/// <summary>
		/// Получить список замков по их slaveId
		/// </summary>
		/// <param name="slaveid"></param>
		/// <returns></returns>
		Task<IEnumerable<LockExt>> GetLocksBySlaveId(int slaveid);

		/// <summary>
		/// Получить зам по его Id
		/// </summary>
		/// <param name="lockId"></param>
		/// <returns></returns>
		Task<LockExt> GetLockById(Guid lockId);

		/// <summary>
		/// Получить список замков
		/// <para>Без проверки статуса замков</para>
		/// </summary>
		/// <returns></returns>
		Task<IEnumerable<LockExt>> GetAllWithStatuses();
	}

}
