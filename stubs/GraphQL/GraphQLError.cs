// Stand-in for GraphQL.Primitives' GraphQLError (the GraphQL.Client packages are not served here). BelneDor's
// GraphQLResponse only holds an array of them, so the type carries no members.
namespace GraphQL
{
	/// <summary>
	/// One error of a GraphQL reply.
	/// </summary>
	public class GraphQLError
	{
	}
}
