/*
 * Runs an async delegate inside a TransactionScope that joins any ambient transaction and flows
 * across awaits.
 */
using System;
using System.Threading.Tasks;
using System.Transactions;

namespace Lantenix.Common.Utilities
{
	public class TransactionScopeFactory : ITransactionScopeFactory
	{
        public async Task ExecuteWithinTransaction(Func<Task> act)
		{
			var scope = Create();
			try
			{
				await act().ConfigureAwait(false);
				// This is reached only if act succeeded; without Complete, Dispose rolls the
				// transaction back.
				scope.Complete();
			}
			finally
			{
				scope?.Dispose();
			}
		}

		private static TransactionScope Create()
		{
			return new TransactionScope(TransactionScopeOption.Required, TransactionScopeAsyncFlowOption.Enabled);
		}
	}
}
