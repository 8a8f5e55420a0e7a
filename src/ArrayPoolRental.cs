/*
 * Rents arrays from the shared ArrayPool and wraps each one in a token whose Dispose returns it,
 * so a using block bounds the rental.
 */
using System;
using System.Buffers;

namespace Lantenix.Common.Utilities
{
public class ArrayPoolRental<T> 
{
    /// <summary>
    /// The shared pool can return a longer array than minimalLenght, so callers must track the
    /// length they actually use.
    /// </summary>
    public ArrayPoolRentalToken<T> Rent(int minimalLenght)
    {
        return new ArrayPoolRentalToken<T>(ArrayPool<T>.Shared.Rent(minimalLenght), ArrayPool<T>.Shared);
    }   
}

public class ArrayPoolRentalToken<T> : IDisposable
{
    private readonly ArrayPool<T> _rentedFrom;

    public ArrayPoolRentalToken(T[] rentedArray, ArrayPool<T> rentedFrom)
    {
        RentedArray = rentedArray;
        _rentedFrom = rentedFrom;
    }
    
    public T[] RentedArray { get; }

    public void Dispose()
    {
        // RentedArray must not be used after this call.
        // Passing false skips clearing, so the old contents reach the next renter.
        _rentedFrom.Return(RentedArray, false);
    }
}
}
