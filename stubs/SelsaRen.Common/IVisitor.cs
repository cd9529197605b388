// Stand-in for the maker's SelsaRen.Common visitor helpers: only the members this repository calls.
using System;

namespace SelsaRen.Common
{
    public interface IVisitor<TVisited, TResult>
    {
        TResult Visit(TVisited visited);
    }

    public static class VisitorPatternHelper
    {
        public static void ThrowVisitorMethodNotImplemented<TVisitor, TVisited>(TVisitor visitor, TVisited visited)
        {
            throw new NotImplementedException(string.Format("{0} has no Visit method for {1}.",
                typeof(TVisitor).Name, visited == null ? typeof(TVisited).Name : visited.GetType().Name));
        }
    }
}
