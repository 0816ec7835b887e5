namespace SolsaTec.Shared.OpenApiClients.Notifications {
	#pragma warning disable 108 // Disable "CS0108 '{derivedDto}.ToJson()' hides inherited member '{baseDto}.ToJson()'. Use the new keyword if hiding was intended."
	#pragma warning restore 1591

	[global::System.CodeDom.Compiler.GeneratedCode("NSwag", "13.14.3.0 (NJsonSchema v10.5.2.0 (Newtonsoft.Json v12.0.0.0))")]
	public interface INotificationsClient
	{
		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task HandleEventAsync(EventDto body);
	
		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task HandleEventAsync(EventDto body, System.Threading.CancellationToken cancellationToken);
	
		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task<NotificationMetricsSummary> GetNotificationSummaryMetricsAsync(System.DateTimeOffset? start, System.DateTimeOffset? end);
	
		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task<NotificationMetricsSummary> GetNotificationSummaryMetricsAsync(System.DateTimeOffset? start, System.DateTimeOffset? end, System.Threading.CancellationToken cancellationToken);

		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task<SubscribersSummary> GetSubscriberSummaryMetricsAsync();
	
		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task<SubscribersSummary> GetSubscriberSummaryMetricsAsync(System.Threading.CancellationToken cancellationToken);

		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task<System.Collections.Generic.ICollection<NotificationTypeDto>> ListAvailableNotificationTypesAsync();
	
		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task<System.Collections.Generic.ICollection<NotificationTypeDto>> ListAvailableNotificationTypesAsync(System.Threading.CancellationToken cancellationToken);

		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task<System.Collections.Generic.ICollection<SubscriberDto>> ListSubscribersAsync();
	
		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task<System.Collections.Generic.ICollection<SubscriberDto>> ListSubscribersAsync(System.Threading.CancellationToken cancellationToken);

		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task<SubscriberDto> CreateSubscriberAsync(SubscriberCreationDto body);
	
		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task<SubscriberDto> CreateSubscriberAsync(SubscriberCreationDto body, System.Threading.CancellationToken cancellationToken);

		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task<System.Collections.Generic.ICollection<SubscriberDto>> SearchForSubscriberByAlternateIdAsync(string altIdType, string altIdValue);
	
		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task<System.Collections.Generic.ICollection<SubscriberDto>> SearchForSubscriberByAlternateIdAsync(string altIdType, string altIdValue, System.Threading.CancellationToken cancellationToken);

		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task<SubscriberDto> GetSubscriberAsync(System.Guid id);
	
		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task<SubscriberDto> GetSubscriberAsync(System.Guid id, System.Threading.CancellationToken cancellationToken);

		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task DeleteSubscriberAsync(System.Guid id);
	
		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task DeleteSubscriberAsync(System.Guid id, System.Threading.CancellationToken cancellationToken);

		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task SetSubscriberAlternateIdAsync(System.Guid id, AlternateIdDto body);
	
		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task SetSubscriberAlternateIdAsync(System.Guid id, AlternateIdDto body, System.Threading.CancellationToken cancellationToken);

		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task SetSubscriberSmsNumberAsync(System.Guid id, string body);
	
		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task SetSubscriberSmsNumberAsync(System.Guid id, string body, System.Threading.CancellationToken cancellationToken);

		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task SendSubscriberPhoneVerificationCodeAsync(System.Guid id, string body);
	
		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task SendSubscriberPhoneVerificationCodeAsync(System.Guid id, string body, System.Threading.CancellationToken cancellationToken);

		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task SetSubscriberTimezoneAsync(System.Guid id, string? body);
	
		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task SetSubscriberTimezoneAsync(System.Guid id, string? body, System.Threading.CancellationToken cancellationToken);

		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task SetSubscriberSmsEnabledAsync(System.Guid id, bool? body);
	
		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task SetSubscriberSmsEnabledAsync(System.Guid id, bool? body, System.Threading.CancellationToken cancellationToken);

		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task SetSubscriberEmailEnabledAsync(System.Guid id, bool? body);
	
		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task SetSubscriberEmailEnabledAsync(System.Guid id, bool? body, System.Threading.CancellationToken cancellationToken);

		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task SetSubscriberEmailAddressAsync(System.Guid id, string body);
	
		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task SetSubscriberEmailAddressAsync(System.Guid id, string body, System.Threading.CancellationToken cancellationToken);

		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task SetSubscriptionAsync(System.Guid id, string notificationType, DeliveryPreferencesDto body);
	
		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task SetSubscriptionAsync(System.Guid id, string notificationType, DeliveryPreferencesDto body, System.Threading.CancellationToken cancellationToken);

		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task SetSubscription2Async(System.Guid id, string notificationType, ChannelType channelType, DeliveryPreferencesDto body);
	
		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task SetSubscription2Async(System.Guid id, string notificationType, ChannelType channelType, DeliveryPreferencesDto body, System.Threading.CancellationToken cancellationToken);

		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task DeleteSubscriberAlternateIdAsync(System.Guid id, string altIdType, string altIdValue);
	
		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task DeleteSubscriberAlternateIdAsync(System.Guid id, string altIdType, string altIdValue, System.Threading.CancellationToken cancellationToken);

		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task ValidateSubscriberSmsNumberVerificationCodeAsync(System.Guid id, SmsVerificationDto body);
	
		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task ValidateSubscriberSmsNumberVerificationCodeAsync(System.Guid id, SmsVerificationDto body, System.Threading.CancellationToken cancellationToken);

	}

	
	[global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.5.2.0 (Newtonsoft.Json v12.0.0.0)")]
	public enum ChannelType
	{

		[global::System.Runtime.Serialization.EnumMember(Value = @"Sms")]
		Sms = 0,

		[global::System.Runtime.Serialization.EnumMember(Value = @"Email")]
		Email = 1,
	}

 

	
	[global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.5.2.0 (Newtonsoft.Json v12.0.0.0)")]
	public enum DeliveryPreference
	{

		[global::System.Runtime.Serialization.EnumMember(Value = @"Disabled")]
		Disabled = 0,

		[global::System.Runtime.Serialization.EnumMember(Value = @"Realtime")]
		Realtime = 1,

		[global::System.Runtime.Serialization.EnumMember(Value = @"Custom")]
		Custom = 2,

		[global::System.Runtime.Serialization.EnumMember(Value = @"ThriceDaily")]
		ThriceDaily = 3,

		None = Disabled,
		Never = Disabled,
		Always = Realtime,
	}

}
