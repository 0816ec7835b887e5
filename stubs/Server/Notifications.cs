// Stands in for the Notifications API (/notifications-api, the routes NotificationsClient calls): subscribers with their
// channels, alternate ids, time zone and subscriptions (Data/notificationSubscribers.json), the SMS number check (a code
// is "texted" into the outbox GET /notifications-api/sms-outbox?to=, which stands in for the phone), and the metrics
// computed from the subscribers and the sent notifications (Data/notificationEvents.json: each event's type, how many
// days ago it happened, and its notifications [{subscriberId, channel}]). Enums travel as numbers, ChannelType in a
// path as its name; DeliveryPreference 0 means off.
using Microsoft.AspNetCore.Mvc;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SolsaTec.StandIn;

public static class Notifications
{
    private const string Subscribers = "notificationSubscribers";
    private static readonly string[] Channels = ["Sms", "Email"];

    public static void MapNotifications(this WebApplication app)
    {
        var api = app.MapGroup("/notifications-api");

        api.MapGet("/subscribers/search", (Store store, string altIdType, string altIdValue) => Results.Json(
            store.Array(Subscribers).Where(s => s["alternateIds"].AsArray().Any(a =>
                Eq(Store.Text(a, "type"), altIdType) && Eq(Store.Text(a, "value"), altIdValue)))));

        api.MapGet("/subscribers/{id:guid}", (Store store, Guid id) => Find(store, id) is { } s ? Results.Json(s) : Results.NotFound());

        api.MapPost("/subscribers", async (Store store, HttpRequest request) =>
        {
            var body = await JsonNode.ParseAsync(request.Body) as JsonObject;
            if (string.IsNullOrWhiteSpace(Store.Text(body, "emailAddress")))
                return Problem("EmailAddress", "An email address is required.");
            if (Store.Text(body, "timeZone") is { } tz && !ValidZone(tz))
                return Problem("TimeZone", $"'{tz}' is not a time zone.");
            var subscriber = new JsonObject
            {
                ["id"] = Guid.NewGuid().ToString(), ["emailAddress"] = Store.Text(body, "emailAddress"), ["smsNumber"] = null,
                ["smsConfirmed"] = false, ["timeZone"] = Store.Text(body, "timeZone"),
                ["smsEnabled"] = body?["smsEnabled"]?.GetValue<bool>() ?? false, ["emailEnabled"] = body?["emailEnabled"]?.GetValue<bool>() ?? false,
                ["alternateIds"] = body?["alternateIds"]?.DeepClone() ?? new JsonArray(), ["subscriptions"] = new JsonArray(),
            };
            store.Array(Subscribers).Add(subscriber);
            return Results.Json(subscriber);
        });

        api.MapPut("/subscribers/{id:guid}/alternate-ids", (Store store, Guid id, [FromBody] AlternateId body) => Change(store, id, s =>
        {
            var ids = s["alternateIds"].AsArray();
            foreach (var old in ids.Where(a => Eq(Store.Text(a, "type"), body.Type) && Eq(Store.Text(a, "value"), body.Value)).ToList()) ids.Remove(old);
            ids.Add(new JsonObject { ["type"] = body.Type, ["value"] = body.Value });
        }));

        api.MapDelete("/subscribers/{id:guid}/alternate-ids/{altIdType}/{altIdValue}", (Store store, Guid id, string altIdType, string altIdValue) =>
            Change(store, id, s =>
            {
                var ids = s["alternateIds"].AsArray();
                foreach (var old in ids.Where(a => Eq(Store.Text(a, "type"), altIdType) && Eq(Store.Text(a, "value"), altIdValue)).ToList()) ids.Remove(old);
            }));

        api.MapPost("/subscribers/{id:guid}/sms-number/verification-code", (Store store, Guid id, [FromBody] JsonElement body) =>
        {
            var number = Digits(body.ValueKind == JsonValueKind.String ? body.GetString() : null);
            if (number.Length != 10) return Problem("SmsNumber", "Enter a 10-digit phone number.");
            return Change(store, id, s =>
            {
                var code = Random.Shared.Next(0, 1_000_000).ToString("D6");
                s["pendingSms"] = new JsonObject { ["number"] = number, ["code"] = code, ["expires"] = DateTimeOffset.UtcNow.AddMinutes(10) };
                store.Array("notificationSmsOutbox").Add(new JsonObject
                {
                    ["to"] = number, ["sentAt"] = DateTimeOffset.UtcNow, ["message"] = $"Your Business Builder verification code is {code}.",
                });
            });
        });

        api.MapPost("/subscribers/{id:guid}/sms-number/verification", (Store store, Guid id, [FromBody] SmsVerification body) =>
        {
            if (Find(store, id) is not { } s) return Results.NotFound();
            lock (store.Lock)
            {
                var pending = s["pendingSms"];
                if (pending == null || Store.Text(pending, "number") != Digits(body.SmsNumber))
                    return Problem("VerificationCode", "No verification code was sent to this number.");
                if (pending["expires"].GetValue<DateTimeOffset>() < DateTimeOffset.UtcNow)
                    return Problem("VerificationCode", "The verification code has expired. Send a new one.");
                if (Store.Text(pending, "code") != body.VerificationCode?.Trim())
                    return Problem("VerificationCode", "The verification code is not correct.");
                s["smsNumber"] = Store.Text(pending, "number");
                s["smsConfirmed"] = true;
                s.AsObject().Remove("pendingSms");
            }
            return Results.Ok();
        });

        api.MapGet("/sms-outbox", (Store store, string to) =>
            Results.Json(store.Array("notificationSmsOutbox").Where(m => to == null || Store.Text(m, "to") == Digits(to))));

        api.MapPut("/subscribers/{id:guid}/timezone", (Store store, Guid id, [FromBody] JsonElement body) =>
        {
            var zone = body.ValueKind == JsonValueKind.String ? body.GetString() : null;
            return zone != null && !ValidZone(zone) ? Problem("TimeZone", $"'{zone}' is not a time zone.")
                : Change(store, id, s => s["timeZone"] = zone);
        });

        api.MapPut("/subscribers/{id:guid}/sms-enabled", (Store store, Guid id, [FromBody] bool? body) => Change(store, id, s =>
        {
            if (body == true && (Store.Text(s, "smsNumber") == null || Store.Text(s, "timeZone") == null))
                throw new BadHttpRequestException("Text messages need a verified phone number and a time zone.");
            s["smsEnabled"] = body ?? false;
        }));

        api.MapPut("/subscribers/{id:guid}/email-enabled", (Store store, Guid id, [FromBody] bool? body) => Change(store, id, s => s["emailEnabled"] = body ?? false));

        api.MapPut("/subscribers/{id:guid}/subscriptions/{notificationType}/{channelType}",
            (Store store, Guid id, string notificationType, string channelType, [FromBody] JsonObject body) =>
            {
                var channel = Array.FindIndex(Channels, c => Eq(c, channelType));
                if (channel < 0) return Problem("ChannelType", $"'{channelType}' is not a channel.");
                var preference = body?["preference"]?.GetValue<int>() ?? 0;
                return Change(store, id, s =>
                {
                    var subscriptions = s["subscriptions"].AsArray();
                    var existing = subscriptions.FirstOrDefault(x => Eq(Store.Text(x, "notificationType"), notificationType)
                        && (int)x["channelType"] == channel);
                    if (existing != null) existing["deliveryPreferences"] = new JsonObject { ["preference"] = preference };
                    else subscriptions.Add(new JsonObject
                    {
                        ["notificationType"] = notificationType, ["channelType"] = channel,
                        ["deliveryPreferences"] = new JsonObject { ["preference"] = preference },
                    });
                });
            });

        api.MapGet("/metrics/subscribers", (Store store) =>
        {
            List<JsonNode> all;
            lock (store.Lock) all = store.Array(Subscribers).Select(s => s.DeepClone()).ToList();
            bool On(JsonNode s, string channel) => (bool)s[channel + "Enabled"];
            IEnumerable<JsonNode> Subs(JsonNode s, int? channel = null, string type = null) => s["subscriptions"].AsArray()
                .Where(x => (int)x["deliveryPreferences"]["preference"] != 0 && (channel == null || (int)x["channelType"] == channel)
                    && (type == null || Eq(Store.Text(x, "notificationType"), type)));
            var types = all.SelectMany(s => Subs(s)).Select(x => Store.Text(x, "notificationType")).Distinct(StringComparer.OrdinalIgnoreCase);
            return Results.Json(new
            {
                totalSubscribers = all.Count,
                anyChannelEnabled = all.Count(s => On(s, "sms") || On(s, "email")),
                emailEnabled = all.Count(s => On(s, "email")),
                smsEnabled = all.Count(s => On(s, "sms")),
                smsConfirmed = all.Count(s => (bool?)s["smsConfirmed"] == true),
                withAnySubscriptionEnabled = all.Count(s => Subs(s).Any()),
                withAnyEmailSubscriptionEnabled = all.Count(s => Subs(s, 1).Any()),
                withAnySmsSubscriptionEnabled = all.Count(s => Subs(s, 0).Any()),
                byNotificationType = types.ToDictionary(t => t, t => new
                {
                    emailEnabled = all.Count(s => Subs(s, 1, t).Any()),
                    smsEnabled = all.Count(s => Subs(s, 0, t).Any()),
                    uniqueSubscribersEnabled = all.Count(s => Subs(s, null, t).Any()),
                }),
            });
        });

        // The period's days, both ends included, counted in the asker's offset.
        api.MapGet("/metrics/notifications", (Store store, DateTimeOffset? start, DateTimeOffset? end) =>
        {
            var offset = (start ?? end)?.Offset ?? TimeSpan.Zero;
            var today = DateTimeOffset.UtcNow.ToOffset(offset).Date;
            var events = store.Array("notificationEvents").Where(e =>
            {
                var day = today.AddDays(-(int)e["daysAgo"]);
                return (start == null || day >= start.Value.Date) && (end == null || day <= end.Value.Date);
            }).ToList();
            var sent = events.SelectMany(e => e["notifications"].AsArray()).ToList();
            object Count(IEnumerable<JsonNode> items) => new
            {
                totalCount = items.Count(), uniqueRecipientCount = items.Select(n => Store.Text(n, "subscriberId")).Distinct().Count(),
            };
            return Results.Json(new
            {
                notificationsSent = new
                {
                    all = Count(sent),
                    email = Count(sent.Where(n => Eq(Store.Text(n, "channel"), "Email"))),
                    sms = Count(sent.Where(n => Eq(Store.Text(n, "channel"), "Sms"))),
                },
                notificationEvents = new
                {
                    totalCount = events.Count,
                    countPerType = events.GroupBy(e => Store.Text(e, "notificationType")).ToDictionary(g => g.Key, g => new
                    {
                        totalCount = g.Count(),
                        uniqueRecipientCount = g.SelectMany(e => e["notifications"].AsArray()).Select(n => Store.Text(n, "subscriberId")).Distinct().Count(),
                    }),
                },
            });
        });
    }

    public record AlternateId(string Type, string Value);
    public record SmsVerification(string SmsNumber, string VerificationCode);

    private static bool Eq(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

    private static string Digits(string text) => new((text ?? "").Where(char.IsDigit).ToArray());

    private static bool ValidZone(string id) => TimeZoneInfo.TryFindSystemTimeZoneById(id, out _);

    private static JsonNode Find(Store store, Guid id)
    {
        lock (store.Lock)
            return store.Array(Subscribers).FirstOrDefault(s => Guid.TryParse(Store.Text(s, "id"), out var g) && g == id);
    }

    private static IResult Change(Store store, Guid id, Action<JsonNode> change)
    {
        if (Find(store, id) is not { } subscriber) return Results.NotFound();
        try
        {
            lock (store.Lock) change(subscriber);
        }
        catch (BadHttpRequestException e)
        {
            return Problem("Subscriber", e.Message);
        }
        return Results.Ok();
    }

    /// <summary>400 application/problem+json with {"errors": {field: [message]}}, as ASP.NET Core validation answers.</summary>
    private static IResult Problem(string field, string message) =>
        Results.ValidationProblem(new Dictionary<string, string[]> { [field] = [message] });
}
