/*
 * Wraps one GraphQL response's typed data and errors, set once in the constructor and exposed
 * read-only.
 */
namespace BelneDor.Backend
{
    public class GraphQLResponse<T>
    {
        private T data;
        private GraphQL.GraphQLError[] errors;

        public GraphQLResponse(T data, GraphQL.GraphQLError[] errors)
        {
            this.data = data;
            this.errors = errors;
        }

        public T Data
        {
            get {
                return this.data;
            }
        }

        public GraphQL.GraphQLError[] Errors
        {
            get
            {
                return this.errors;
            }
        }

        /// <summary>
        /// Any non-null errors array, even an empty one, counts as faulted; Data is not checked.
        /// </summary>
        public bool HasFaulted()
        {
            return this.errors != null;
        }
    }
}
