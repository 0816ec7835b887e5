/*
 * Renders a bordered, scrollable div with the listbox role and one option row per entry of Items,
 * showing each entry's value. Clicking a row stores its key as the selection, highlights that row,
 * and raises ItemSelected with the whole key-value pair. The selection lives only in this
 * component; no parameter lets the parent set or clear it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SolsaTec.Shared.Components.Inputs
{
    /// <summary>A scrollable list of Items (key, shown text); clicking one selects it and raises ItemSelected.</summary>
    public class BusinessBuilderListBox : ComponentBase
    {
        [Parameter] public Dictionary<string, string> Items { get; set; } = new();
        [Parameter] public EventCallback<KeyValuePair<string, string>> ItemSelected { get; set; }
        [Parameter] public string MaxHeight { get; set; }
        [Parameter] public string Width { get; set; }

        /// <summary>
        /// Null until the first click, so no row starts highlighted; a stored key that is no longer
        /// in Items highlights nothing.
        /// </summary>
        private string _selectedKey;

        private async Task Select(KeyValuePair<string, string> item)
        {
            _selectedKey = item.Key;
            await ItemSelected.InvokeAsync(item);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "bb-listbox");
            builder.AddAttribute(2, "role", "listbox");
            // MaxHeight and Width are inserted as given, so they need CSS units such as "200px";
            // overflow-y:auto adds a scrollbar once the rows exceed the height.
            builder.AddAttribute(3, "style", $"max-height:{MaxHeight}; width:{Width}; overflow-y:auto; border:1px solid #ccc; border-radius:4px");
            // A null Items renders the empty box instead of throwing.
            foreach (var item in Items ?? new())
            {
                var selected = item.Key == _selectedKey;
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "role", "option");
                builder.AddAttribute(6, "aria-selected", selected ? "true" : "false");
                builder.AddAttribute(7, "class", selected ? "bb-listbox-item selected" : "bb-listbox-item");
                builder.AddAttribute(8, "style", $"padding:6px 12px; cursor:pointer;{(selected ? " background:#14375E; color:#fff" : "")}");
                // Each iteration captures its own item, so a row always selects its own entry;
                // clicking the already selected row still raises ItemSelected.
                builder.AddAttribute(9, "onclick", EventCallback.Factory.Create(this, () => Select(item)));
                builder.AddContent(10, item.Value);
                builder.CloseElement();
            }
            builder.CloseElement();
        }
    }
}
