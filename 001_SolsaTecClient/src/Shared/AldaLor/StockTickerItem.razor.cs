/*
 * Shows one symbol's quote card and refreshes it once a minute from the Fmp service.
 * Initialization starts a fire-and-forget loop that prepares the link and border style, then
 * repeatedly fetches the quote and the chart series, shows the card and redraws. Any exception
 * hides the card, waits a minute and starts over from preparation. Dispose cancels the token that
 * the loop checks before each fetch.
 */
namespace SolsaTec.Client.Shared.AldaLor
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using SolsaTec.Client.Services.Interfaces;
    using SolsaTec.Shared.Services;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Components;
    using BrokersFinancialApiGateway.DTO;

    [Authorize]
    public partial class StockTickerItem : ComponentBase, IDisposable
    {
        [Inject]
        private Fmp Fmp { get; set; }
        [Inject]
        private IClientConfigurationService ClientConfiguration { get; set; }

        [Parameter]
        public string Symbol { get; set; }

        [Parameter]
        public bool Separator { get; set; }

        [Parameter]
        public int ComponentId { get; set; }

        public string CardStyle { get; set; } = "border: none;";

        public string Title { get; set; }

        public double Price { get; set; }

        public double ActualChange { get; set; }

        public double PercentChange { get; set; }

        public string ChangeClass { get; set; }

        public List<FmpQuoteFull> Quotes { get; set; } = new List<FmpQuoteFull>();

        public int ChartTickCount { get; set; }

        public List<object> Data { get; set; } = new List<object>();

        public string LineColor { get; set; }

        public bool Visible { get; set; } = false;

        public string SymbolLink { get; set; }

        /// <summary>
        /// Milliseconds between refreshes, and also the wait before retrying after an exception.
        /// </summary>
        private int SleepTime { get; set; } = 60000;

        public string StockChartWidth { get; set; } = "100%";

        private CancellationTokenSource TokenSource { get; set; } = new CancellationTokenSource();

        protected override void OnInitialized()
        {
            this.Timer(this.TokenSource.Token);
        }

        protected override void OnParametersSet() { }

        public void Dispose()
        {
            this.TokenSource?.Cancel();
            this.TokenSource?.Dispose();
        }

        private async void Timer(CancellationToken token)
        {
            while (true)
            {
                try
                {
                    this.PrepareChart();
                    
                    while (true)
                    {
                        // The token is checked only here; the delay below takes no token, so after
                        // Dispose the loop can sleep up to a minute before it returns.
                        if (token.IsCancellationRequested)
                        {
                            return;
                        }

                        await this.RetrievePricing();
                        await this.RetrieveChartData();
                        this.Visible = true;
                        this.StateHasChanged();
                        await Task.Delay(this.SleepTime);
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("StockTickerItem " + e.Message);
                    // The card shows the loading dots until a later pass fetches both the quote
                    // and the chart without failing.
                    this.Visible = false;
                    this.StateHasChanged();
                    await Task.Delay(this.SleepTime);
                }
            }
        }

        public async Task RetrievePricing()
        {
            this.Quotes = await this.Fmp.RetrieveQuoteFull(new[] { this.Symbol });

            // An empty result keeps the title, price and changes from the last good fetch.
            if (this.Quotes.Count > 0)
            {
                this.Title = this.Quotes[0].name;
                this.Price = this.Quotes[0].price;
                this.ActualChange = this.Quotes[0].change;
                this.PercentChange = this.Quotes[0].changesPercentage;
            }
            // Colour follows the sign of the change, and zero counts as rising.
            if (this.ActualChange < 0)
            {
                this.LineColor = "#e74c3c";
                this.ChangeClass = "stockinfochangedown";
            }
            else
            {
                this.LineColor = "#2ecc71";
                this.ChangeClass = "stockinfochangeup";
            }
        }

        public async Task RetrieveChartData()
        {
            const int ticksPerDay = 390;
            const int stockChartTotalWidth = 140;
            var width = 0;

            List<double> prices = await this.Fmp.RetrieveChartData(this.Symbol);

            // An empty series leaves the previous chart as it was.
            if (prices.Count > 0)
            {
                this.Data.Clear();

                // With one to five prices the old data is cleared but nothing is added, so the
                // chart draws empty and keeps its old width.
                if (prices.Count > 5)
                {
                    foreach (double price in prices)
                    {
                        this.Data.Add(price);
                    }

                    // Scales the 140 px width by the share of a 390-tick day received, using
                    // integer division: 195 prices give 195 * 140 / 390 = 70, so 70px, and a full
                    // 390 prices give 140px.
                    width = prices.Count * stockChartTotalWidth / ticksPerDay;
                    this.StockChartWidth = width.ToString() + "px";
                }
            }
        }

        public void PrepareChart()
        {
            this.Visible = false;
            // Escapes the symbol so that characters such as a caret or a space stay inside the URL
            // path.
            this.SymbolLink = "https://finance.yahoo.com/quote/" + Uri.EscapeDataString(this.Symbol);

            // The style is never cleared once set, so the border stays even if Separator later
            // turns false.
            if (this.Separator)
            {
                this.CardStyle = "border-right: 3px solid " + "#2e4650" + "; border-top: none; border-bottom: none; border-left: none;";
            }

            StateHasChanged();
        }
    }
}
