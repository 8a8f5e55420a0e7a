/*
 * Checks that TransactionScopeFactory runs an async delegate inside an ambient transaction. The
 * transaction must commit when the delegate succeeds and roll back when it throws, and a volatile
 * enlistment records which outcome was reached.
 */
using System.Transactions;
using Lantenix.Common.Utilities;
using Xunit;

namespace Lantenix.Common.Tests;

public class TransactionScopeFactoryTests
{
    /// <summary>
    /// Records the outcome of the two-phase protocol so a test can read it. Each callback calls
    /// Prepared or Done so that the transaction can finish.
    /// </summary>
    private class Resource : IEnlistmentNotification
    {
        public string Outcome { get; private set; }

        public void Prepare(PreparingEnlistment preparingEnlistment) => preparingEnlistment.Prepared();

        public void Commit(Enlistment enlistment)
        {
            Outcome = "committed";
            enlistment.Done();
        }

        public void Rollback(Enlistment enlistment)
        {
            Outcome = "rolled back";
            enlistment.Done();
        }

        public void InDoubt(Enlistment enlistment) => enlistment.Done();
    }

    /// <summary>
    /// Yields before running the follow-up action, so the delegate completes asynchronously and the
    /// factory must await it before it settles the outcome.
    /// </summary>
    private static Func<Task> EnlistThen(Resource resource, Action then) => async () =>
    {
        Transaction.Current!.EnlistVolatile(resource, EnlistmentOptions.None);
        await Task.Yield();
        then();
    };

    [Fact]
    public async Task ExecuteWithinTransaction_CompletesTheScopeWhenTheDelegateSucceeds()
    {
        var resource = new Resource();

        await new TransactionScopeFactory().ExecuteWithinTransaction(EnlistThen(resource, () => { }));

        Assert.Equal("committed", resource.Outcome);
    }

    [Fact]
    public async Task ExecuteWithinTransactionRollsBackWhenTheDelegateThrows()
    {
        var resource = new Resource();

        await Assert.ThrowsAsync<InvalidOperationException>(() => new TransactionScopeFactory()
            .ExecuteWithinTransaction(EnlistThen(resource, () => throw new InvalidOperationException())));

        Assert.Equal("rolled back", resource.Outcome);
    }
}
