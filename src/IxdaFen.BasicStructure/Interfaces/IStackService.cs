using IxdaFen.BasicStructure.Entities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxdaFen.BasicStructure.Interfaces
{
	/// <summary>
	/// Сервис управления ячейками
	/// </summary>
	public interface IStackService
	{
		/// <summary>
		/// Добавить новый стек
		/// </summary>
		/// <param name="stack"></param>
		/// <returns></returns>
		Task<bool> Create(StackBase stack);

		/// <summary>
		/// Удалить ячейку
		/// </summary>
		/// <param name="stackId"></param>
		/// <returns></returns>
		Task<bool> Delete(Guid stackId);

		/// <summary>
		/// Обновить данные в ячейке
		/// </summary>
		/// <param name="stack"></param>
		/// <returns></returns>
		Task<bool> Update(StackBase stack);

		/// <summary>
		/// Обновить данные в ячейке
		/// </summary>
		/// <param name="stack"></param>
		/// <returns></returns>
		Task<bool> Update(StackStructure stack);

		/// <summary>
		/// Обновить номер ячейки. При этом будет произведен сдвиг последовательности
		/// </summary>
		/// <param name="stackId"></param>
		/// <param name="newNumber"></param>
		/// <returns></returns>
		Task<bool> UpdateStackNumber(Guid stackId, int newNumber);

		/// <summary>
		/// Получить список всех ячеек
		/// </summary>
		/// <returns></returns>
		Task<IEnumerable<BoxesStack>> GetAll();

		/// <summary>
		/// Получить ячейку по её Id
		/// </summary>
		/// <param name="stackId"></param>
		/// <returns></returns>
		Task<BoxesStack> GetById(Guid stackId);

		/// <summary>
		/// Получить ячейку по её Id
		/// </summary>
		/// <param name="boxId"></param>
		/// <returns></returns>
		Task<StackBase> GetByBoxId(Guid boxId);

		/// <summary>
		/// Получить стек-ячейку обеспечивающую работу главного замка
		/// </summary>
		/// <returns></returns>
		Task<BoxesStack> GetMasterStack();

		/// <summary>
		/// Получить стек-ячейку обеспечивающую работу главного замка
		/// <para>Если ячейка не найдена - генерирует её</para>
		/// </summary>
		/// <returns></returns>
		Task<StackBase> GetMasterStackBase();

		/// <summary>
		/// Получить список всех ячеек со всеми сущностями
		/// </summary>
		/// <returns></returns>
		Task<IEnumerable<StackLightExt>> GetAllWithLight();

		/// <summary>
		/// Получить структуру стеков с их размерами и позицией относительно себя относительно себя
		/// </summary>
		/// <returns></returns>
		Task<IEnumerable<StackStructure>> GetStructure();

		/// <summary>
		/// Обновить структуру стеков в БД
		/// </summary>
		/// <param name="structure"></param>
		/// <returns></returns>
		Task<bool> UpdateStructure(List<StackStructure> structure);

		/// <summary>
		/// Создать фейковые данные о структуре ячеек
		/// <para>Созданная структура будет эмулировать данные с сумматом продаж 
		/// 20 стеков - высота 2100, шинира 1920</para>
		/// </summary>
		/// <returns></returns>
		Task<bool> CreateHardcodeFakeStructure();

		/// <summary>
		/// Создать фейковые данные о структуре ячеек
		/// <para>Созданная структура будет эмулировать данные с сумматом продаж 
		/// 20 стеков - высота 2100, шинира 1920</para>
		/// </summary>
		/// <returns></returns>
		Task<bool> CreateFakeStructure(int countStacks, List<int> availableSizesHeight, int maxHeight);

		/// <summary>
		/// Создать фейковые данные о структуре ячеек
		/// <para>Созданная структура будет эмулировать данные с сумматом продаж 
		/// 20 стеков - высота 2100, шинира 1920</para>
		/// </summary>
		/// <returns></returns>
		Task<bool> CreateFakeStructure(int countStacks, List<int> availableSizesHeight, List<int> availableSizesWidth, int maxHeight, int maxWidth);

		/// <summary>
		/// Unlike GetStructure, which yields a sequence of StackStructure, this returns a single
		/// SimplifiedStructure.
		/// </summary>
		Task<SimplifiedStructure> GetSimplifiedStructure();
	}
}
