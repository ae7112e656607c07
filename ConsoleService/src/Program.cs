namespace ConsoleService
{
	using System;

	internal class Program
	{
		private static void Main(string[] args)
		{
			QExport.Service.ExportService exportService = new QExport.Service.ExportService("mt5");

			exportService.Open();
			Console.WriteLine("Нажмите любую клавишу для начала выгрузки тиков");
			Console.ReadKey();

			// 1. Работа в пределах секунды
			int totalTicks = 0;
			System.Diagnostics.Stopwatch chrono = new System.Diagnostics.Stopwatch();

			// 10 замеров по одной секунде
			for (int i = 0; i < 10; i++)
			{
				int tempTicks = 0;

				// Запускаем Stopwatch c нуля на 1000 миллисекунд
				chrono.Reset();
				chrono.Start();

				// Time is checked only between batches, so a round can run slightly past one
				// second.
				while (chrono.ElapsedMilliseconds < 1000)
				{
					// Выгружаем пачку из 100 тиков
					for (int k = 0; k < 100; k++)
					{
						QExport.MqlTick tick = new QExport.MqlTick
						{ Time = 640000, Bid = 1.2345 };
						exportService.SendTick("GBPUSD", tick);
					}
					// Counts batches, not single ticks; each pass sends 100, hence the
					// multiplication by 100 below.
					tempTicks++;

				}

				// Останавливаем секундомер
				chrono.Stop();

				// Добавляем количество тиков за секунду к общему
				totalTicks += tempTicks * 100;
				Console.WriteLine("{0} тиков в секнду", tempTicks * 100);
			}
			// Integer division: a total of 12345 prints as 1234.00.
			Console.WriteLine("В среднем {0:F2} тиков в секунду", totalTicks / 10);

			exportService.Close();
			Console.ReadKey();
		}
	}
}
