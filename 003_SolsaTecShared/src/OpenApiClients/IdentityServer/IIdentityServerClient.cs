namespace SolsaTec.Shared.OpenApiClients.IdentityServer {
	#pragma warning disable 108 // Disable "CS0108 '{derivedDto}.ToJson()' hides inherited member '{baseDto}.ToJson()'. Use the new keyword if hiding was intended."
	#pragma warning restore 1591

	[global::System.CodeDom.Compiler.GeneratedCode("NSwag", "13.14.3.0 (NJsonSchema v10.5.2.0 (Newtonsoft.Json v12.0.0.0))")]
	public interface IIdentityServerClient
	{
		/// <returns>Success</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task<System.Collections.Generic.ICollection<UserDto>> UsersAllAsync(string? contactId = null, string? username = null, System.Collections.Generic.IEnumerable<string>? id = null, System.Threading.CancellationToken cancellationToken = default);

		/// <returns>Success</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task UsersPOSTAsync(UserDto? body = null, System.Threading.CancellationToken cancellationToken = default);

		/// <returns>Success</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task<System.Collections.Generic.ICollection<UserDto>> UsersAll2Async(string? contactId = null, string? username = null, System.Collections.Generic.IEnumerable<string>? id = null, System.Threading.CancellationToken cancellationToken = default);

		/// <returns>Success</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task UsersPOST2Async(UserDto? body = null, System.Threading.CancellationToken cancellationToken = default);

		/// <returns>Success</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task AccountConfirmationAsync(string userId, System.Threading.CancellationToken cancellationToken = default);

		/// <returns>Success</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task AccountConfirmation2Async(string userId, System.Threading.CancellationToken cancellationToken = default);

		/// <returns>Success</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task AccountConfirmation3Async(string userId, string tenantId, System.Threading.CancellationToken cancellationToken = default);

		/// <returns>Success</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task AccountConfirmation4Async(string userId, string tenantId, System.Threading.CancellationToken cancellationToken = default);

		/// <returns>Success</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task UsersPUTAsync(string userId, UserDto2 body, System.Threading.CancellationToken cancellationToken = default);

		/// <returns>Success</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task<GetUserResult> UsersGETAsync(System.Guid userId, System.Threading.CancellationToken cancellationToken = default);

		/// <returns>Success</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task UsersPUT2Async(string userId, UserDto2 body, System.Threading.CancellationToken cancellationToken = default);

		/// <returns>Success</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task<GetUserResult> UsersGET2Async(System.Guid userId, System.Threading.CancellationToken cancellationToken = default);

		/// <returns>Success</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task ClaimsAsync(string userId, UserClaimDto body, System.Threading.CancellationToken cancellationToken = default);

		/// <returns>Success</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task Claims2Async(string userId, UserClaimDto body, System.Threading.CancellationToken cancellationToken = default);

		/// <returns>Success</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		[System.Obsolete]
		System.Threading.Tasks.Task<GetUserResult> UsersGET3Async(string userName, System.Threading.CancellationToken cancellationToken = default);

		/// <returns>Success</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		[System.Obsolete]
		System.Threading.Tasks.Task<GetUserResult> UsersGET4Async(string userName, System.Threading.CancellationToken cancellationToken = default);

	}

}
