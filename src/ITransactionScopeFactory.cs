/*
 * Runs an asynchronous delegate, with System.Transactions imported for the transaction scope.
 */
using System.Transactions;

namespace Lantenix.Common.Utilities;

public interface ITransactionScopeFactory
{
  Task ExecuteWithinTransaction(Func<Task> act);
}
