// Stand-in for GraphQL.Primitives' GraphQLError (the GraphQL.Client packages are not served here). BelneDor's
// GraphQLResponse holds an array of them; the account client reads the message and the error code of the extensions.
using System.Collections.Generic;

namespace GraphQL
{
	/// <summary>
	/// One error of a GraphQL reply.
	/// </summary>
	public class GraphQLError
	{
		public string Message { get; set; }

		/// <summary>
		/// The server's extra fields, e.g. "code".
		/// </summary>
		public Dictionary<string, object> Extensions { get; set; }
	}
}
