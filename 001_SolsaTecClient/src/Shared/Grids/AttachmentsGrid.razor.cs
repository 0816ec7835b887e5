/*
 * Shows a list of attachments in a sortable, filterable, paged grid with a search box, and gives
 * each row a Preview/Download menu. Preview is handed straight to the parent through
 * OnPreviewSelected. Download goes through HandleDownloadSelected, which hands the parent a
 * progress callback. Each percentage the parent reports is written into that row's ProgressInfo,
 * and only that row's ProgressWrapper is re-rendered. The per-row ProgressInfo objects live in
 * _progressInfoLookup and are created lazily when the Title cell renders, so a row must have been
 * rendered before it can be downloaded.
 */
using System.Net.Http.Json;
using System.Threading;
using SolsaTec.Client.Authorization;
using SolsaTec.Client.Shared.Input;
using SolsaTec.Client.Shared.Navigation;
using SolsaTec.Shared;
using SolsaTec.Shared.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Timer = System.Timers.Timer;

namespace SolsaTec.Client.Shared.Grids
{
	[Authorize]
	public class AttachmentsGrid : ComponentBase
	{
		[Parameter]
		public EventCallback<DownloadAttachmentRequestedEventArgs> OnDownloadSelected { get; set; }

		[Parameter]
		public EventCallback<AttachmentInfo> OnPreviewSelected { get; set; }

		/// <summary>
		///     The attachments to be displayed
		/// </summary>
		[Parameter]
		public List<AttachmentInfo> Attachments { get; set; }

		/// <summary>
		/// One menu instance is built in OnInitialized and shared by every row; the row it acts on
		/// is captured in the OnMenuItemSelected closure, not stored in the menu.
		/// </summary>
		public MenuItem RowActionMenuItems { get; set; }

		/// <summary>
		///     Gets the logger.
		/// </summary>
		/// <value>
		///     The logger.
		/// </value>
		[Inject]
		private ILogger<AttachmentsGrid> Logger { get; set; }

		[Inject]
		private IClientConfigurationService ClientConfiguration { get; set; }

		/// <summary>
		/// Maps each attachment object to the progress state shown in its Title cell; entries are
		/// added on first render and reused later, so progress survives the grid redrawing.
		/// </summary>
		private readonly Dictionary<AttachmentInfo, ProgressWrapper.ProgressInfo>
			_progressInfoLookup = new Dictionary<AttachmentInfo, ProgressWrapper.ProgressInfo>();

		protected override void OnInitialized()
		{
			RowActionMenuItems = new MenuItem
			{
				Text = "",
				IconClass = "icon-elipses-vertical-icon mr-2 text-primary font-weight-bold",
				Items = new List<MenuItem>
				{
					new() { Text = "Preview" },
					new() { Text = "Download" }
				}
			};
		}

		protected override void OnParametersSet()
		{
			// Converts CreatedOn in place on the caller's objects, so the Created On column shows
			// local time.
			Attachments?.ForEach(a => a.CreatedOn = a.CreatedOn.ToLocalTime());
		}

		protected override void BuildRenderTree(RenderTreeBuilder __builder)
		{
			__builder.OpenElement(0, "div");
			__builder.AddAttribute(1, "class", "smallerFont attachment-grid-container");
			__builder.OpenComponent<TelerikGrid<AttachmentInfo>>(2);
			__builder.AddAttribute(3, "Data", Attachments);
			__builder.AddAttribute(4, "Class", "smallerFont");
			__builder.AddAttribute(5, "Height", "735px");
			__builder.AddAttribute(6, "PageSize", 20);
			__builder.AddAttribute(7, "Pageable", true);
			__builder.AddAttribute(8, "Sortable", true);
			__builder.AddAttribute(9, "FilterMode", GridFilterMode.FilterMenu);
			__builder.AddAttribute(10, "GridToolBar", (RenderFragment)(toolbar =>
			{
				toolbar.OpenComponent<GridSearchBox>(11);
				toolbar.AddAttribute(12, "DebounceDelay", 200);
				toolbar.CloseComponent();
			}));
			__builder.AddAttribute(13, "GridColumns", (RenderFragment)(columns =>
			{
				columns.OpenComponent<GridColumn>(14);
				columns.AddAttribute(15, "Field", "Title");
				columns.AddAttribute(16, "Title", "Document Title");
				columns.AddAttribute(17, "Template", (RenderFragment<object>)(documentContext => cell =>
				{
					var attachment = documentContext as AttachmentInfo;
					// Fetches the same ProgressInfo on every render, so a download in progress
					// keeps its state when the grid redraws.
					var progInfo = GetOrCreateProgressInfo(attachment);
					cell.OpenElement(18, "div");
					cell.AddAttribute(19, "style", "position: relative;");
					cell.OpenElement(20, "span");
					cell.AddContent(21, attachment.Title);
					cell.CloseElement();
					cell.OpenComponent<ProgressWrapper>(23);
					cell.AddAttribute(24, "Item", progInfo);
					// Keeps a reference to this row's ProgressWrapper so StepProgress can
					// re-render just this cell instead of the whole grid.
					cell.AddComponentReferenceCapture(25, value => progInfo.WrapperRef = (ProgressWrapper)value);
					cell.CloseComponent();
					cell.CloseElement();
				}));
				columns.CloseComponent();

				columns.OpenComponent<GridColumn>(27);
				columns.AddAttribute(28, "Field", "CreatedBy");
				columns.AddAttribute(29, "Title", "Uploaded By");
				columns.CloseComponent();

				columns.OpenComponent<GridColumn>(31);
				columns.AddAttribute(32, "Field", "CreatedOn");
				columns.AddAttribute(33, "Title", "Created On");
				columns.AddAttribute(34, "DisplayFormat", "{0:dd MMM yyyy h:mm tt}");
				columns.AddAttribute(35, "Width", "200px");
				columns.CloseComponent();

				columns.OpenComponent<GridColumn>(37);
				columns.AddAttribute(38, "Width", "50px");
				columns.AddAttribute(39, "Reorderable", false);
				columns.AddAttribute(40, "Template", (RenderFragment<object>)(documentContext => cell =>
				{
					var attachment = documentContext as AttachmentInfo;
					cell.OpenElement(41, "div");
					cell.AddAttribute(42, "class", "pl-1 pr-1");
					cell.AddAttribute(43, "style", "max-width: 50px;");
					cell.OpenComponent<ButtonDropDownMenu>(44);
					cell.AddAttribute(45, "Menu", RowActionMenuItems);
					cell.AddAttribute(46, "OnMenuItemSelected",
						EventCallback.Factory.Create<MenuItem>(this, e => MenuItemSelected(e, attachment)));
					cell.CloseComponent();
					cell.CloseElement();
				}));
				columns.CloseComponent();
			}));
			__builder.CloseComponent();
			__builder.CloseElement();
		}

		protected async Task MenuItemSelected(MenuItem item, AttachmentInfo attachment)
		{
			// Dispatches on the menu item's Text, so these strings must match the ones built in
			// OnInitialized; any other text is ignored.
			switch (item.Text)
			{
				case "Preview":
					await OnPreviewSelected.InvokeAsync(attachment);

					break;

				case "Download":
					await HandleDownloadSelected(attachment);

					break;
			}
		}

		public class DownloadAttachmentRequestedEventArgs
		{
			public DownloadAttachmentRequestedEventArgs(AttachmentInfo attachmentInfo,
				Func<int, Task> progressCallback)
			{
				AttachmentInfo = attachmentInfo;
				ProgressCallback = progressCallback;
			}

			public AttachmentInfo AttachmentInfo { get; }

			public Func<int, Task> ProgressCallback { get; }
		}

		private async Task HandleDownloadSelected(AttachmentInfo attachment)
		{
			// This indexer lookup needs the row's Title cell to have rendered already; otherwise
			// there is no entry and KeyNotFoundException is thrown.
			var progressInfo = _progressInfoLookup[attachment];
			// Resets the bar to 0 and marks it pending and visible before the parent starts, so
			// nothing from an earlier download is shown.
			progressInfo.ProgressPrecent = 0;
			progressInfo.ProgressBarPending = true;
			progressInfo.ProgressBarVisible = true;
            var start = DateTime.UtcNow;

			// Awaits the parent's whole download handler. The parent reports progress by calling
			// ProgressCallback with a percentage, which is marshalled through InvokeAsync onto the
			// component's dispatcher before StepProgress touches the UI.
			await OnDownloadSelected.InvokeAsync(new DownloadAttachmentRequestedEventArgs(attachment,
					(percent) => { return InvokeAsync(() => StepProgress(percent)); }
				)
			);

			Logger.LogInformation("Download complete in {ellapsed:N0} ms", (DateTime.UtcNow - start).TotalMilliseconds);

			progressInfo.ProgressBarVisible = false;
			progressInfo.ProgressBarPending = true;

			// Worked example: the parent calls the callback with 40. Pending is cleared, the
			// previous value is logged, ProgressPrecent becomes 40 and only this row's wrapper
			// re-renders.
			async Task StepProgress(int percent)
			{
				// manual progress from the download client
				progressInfo.ProgressBarPending = false;

				Logger.LogDebug("Completed {percent} in {ellapsed:N0} (prev: {prev})", percent, (DateTime.UtcNow - start).TotalMilliseconds, progressInfo.ProgressPrecent);

				progressInfo.ProgressPrecent = percent;
				progressInfo.WrapperRef.TriggerStateHasChanged();
				// Yields for a millisecond after each update before returning to the caller.
				await Task.Delay(1);
			}
		}

		/// <summary>
		/// Gets the progressinfo of an attachment, creating it if it does not exist yet
		/// </summary>
		private ProgressWrapper.ProgressInfo GetOrCreateProgressInfo(AttachmentInfo attachment)
		{
			// Returns the existing entry when present, so one attachment never gets two
			// ProgressInfo objects.
			if (_progressInfoLookup.TryGetValue(attachment, out var progressInfo)) return progressInfo;
			progressInfo = new ProgressWrapper.ProgressInfo();
			_progressInfoLookup.Add(attachment, progressInfo);
			return progressInfo;
		}
	}
}
