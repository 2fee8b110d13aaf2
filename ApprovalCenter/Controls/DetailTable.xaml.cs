/*
 * Builds a timesheet detail table in code. Each day in the static DetailsPage.HoursWorkedTableList
 * gets one row of tableGrid: the date, the project/task entries, each entry's hours and the day's
 * total, in fixed columns divided by thin BoxView lines. Each day's entries go into two nested
 * grids, one for project/task text and one for hours, both indexed by entry position so that entry
 * j sits in row j of each. The whole build runs in the constructor, so
 * DetailsPage.HoursWorkedTableList, DetailsPage.Status, UIConfigDataModel.Tuple and
 * DataModel.TotalHours must already hold their values when the control is created. Any exception
 * is reported to App Center Crashes and leaves the table as far as it got.
 */
using System;
using System.Collections.ObjectModel;
using ApprovalCenter.Model;
using Xamarin.Forms;
using Microsoft.AppCenter.Crashes;
using ApprovalCenter.Views;
using static ApprovalCenter.Model.DataModel;
using ApprovalCenter.Model.ServiceModel;
using DLToolkit.Forms.Controls;
using System.Globalization;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace ApprovalCenter.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailTable : ContentView
    {
        public DetailTable(int count)
        {
            try
            {
              
                // InitializeComponent creates the XAML-named elements used below (tableGrid,
                // IncorrectHrsBoxview, IsTimeAdjusted, TotalHoursValue), so every later step
                // depends on it running first.
                InitializeComponent();
              

                // The binding context is a fresh, empty HoursWorkedItems. The rows below get their
                // Text set directly from the days collection, not from this context.
                this.BindingContext = new HoursWorkedItems();
                // The collection is read once here, so the table shows its contents at
                // construction time. If it is null, days.Count throws and the inner catch ends the
                // build with no rows.
                ObservableCollection<HoursWorkedItems> days = DetailsPage.HoursWorkedTableList;
               


                // Flagged hour cells below use this same configured color, so the box and the
                // highlighted cells always match.
                IncorrectHrsBoxview.BackgroundColor = Color.FromHex(UIConfigDataModel.Tuple.OldHrsColorCode);

                // The match is exact and case-sensitive. Any other status, including null, hides
                // the adjusted-time marker.
                if (DetailsPage.Status == "Emp AdjSubmitted")
                {
                    IsTimeAdjusted.IsVisible = true;
                }
                else
                {
                    IsTimeAdjusted.IsVisible = false;
                }
                // If a failure occurs here, for example a Day string that does not fit the parse
                // format, the build stops at that day. Rows already added stay, and
                // TotalHoursValue is not set.
                try
                {
                    for (int i = 0; i < days.Count; i++)
                    {

                        // This runs once per day, but every pass assigns the same nine columns, so
                        // the result is one fixed layout, the header's columns. Star columns hold
                        // content (1 day, 3 project/task, 5 hours, 7 daily total). The narrow
                        // absolute columns between them hold the vertical lines added below.
                        tableGrid.ColumnDefinitions = new ColumnDefinitionCollection()
                       {
                       new ColumnDefinition  { Width= new GridLength(1,GridUnitType.Absolute)},
                       new ColumnDefinition  { Width= new GridLength(1.1 ,GridUnitType.Star)},
                       new ColumnDefinition  { Width= new GridLength(1.1,GridUnitType.Absolute)},
                        new ColumnDefinition { Width= new GridLength(5.1,GridUnitType.Star)},
                      
                        new ColumnDefinition  { Width= new GridLength(1,GridUnitType.Absolute)},
                        new ColumnDefinition  { Width= new GridLength(1,GridUnitType.Star)},
                        new ColumnDefinition  { Width= new GridLength(1,GridUnitType.Absolute)},
                        new ColumnDefinition { Width= new GridLength(1,GridUnitType.Star)},
                          new ColumnDefinition { Width= new GridLength(1,GridUnitType.Absolute)},

                   
                       };
                        // One Auto row is added per day, so row index i matches day index i in
                        // every Children.Add call below.
                        tableGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

                        // The line color follows the device theme: light grey on a light theme,
                        // white otherwise.
                        var vLine = new BoxView() { WidthRequest = 1, BackgroundColor = AppInfo.RequestedTheme == AppTheme.Light ? Color.FromHex("#CCCCCC") : Color.White, VerticalOptions = LayoutOptions.Fill };

                        // The left border spans this day's row and the next, and sits in column 0,
                        // the first absolute column.
                        Grid.SetRowSpan(vLine, 2);
                        tableGrid.Children.Add(vLine, 0, i);



                        // This grid holds one row per project entry of this day and fills the
                        // column 3 cell. Its horizontal margin of 5 is cancelled by the -5 margins
                        // on its separator lines.
                        var ProjectCodeTaskGrid = new Grid()
                        {
                            BackgroundColor = AppInfo.RequestedTheme == AppTheme.Light ? Color.White : Color.Transparent,
                            RowSpacing = 0,
                            Margin = new Thickness(5, 0),
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.FillAndExpand

                        };

                        // This is the hours counterpart of ProjectCodeTaskGrid and goes in column
                        // 5. It has no margin, so its separators need no offset.
                        var InnerGrid = new Grid()
                        {
                            BackgroundColor = AppInfo.RequestedTheme == AppTheme.Light ? Color.White : Color.Transparent,
                            RowSpacing = 0,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.FillAndExpand
                        };

                      

                        // This loop runs once per project entry. A day with no entries gets no
                        // date, project or hours cells, but its border lines and daily total after
                        // this loop are still added.
                        for (int j = 0; j < days[i].ProjectDetails.Count; j++)
                        {
                            //Day
                            StackLayout Date = new StackLayout()
                            {
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                Spacing = 0,
                                VerticalOptions = LayoutOptions.Center,
                            };

                            Label dDate = new Label()
                            {
                                HorizontalOptions = LayoutOptions.CenterAndExpand, 
                                TextColor = AppInfo.RequestedTheme == AppTheme.Light ? Color.Black : Color.White,
                                FontAttributes = FontAttributes.Bold,
                                FontSize = 12,
                                VerticalTextAlignment = TextAlignment.Center,
                                HorizontalTextAlignment = TextAlignment.Center,

                            };
                            Label mDate = new Label()
                            {
                                 HorizontalOptions = LayoutOptions.CenterAndExpand,
                                TextColor = AppInfo.RequestedTheme == AppTheme.Light ? Color.Black : Color.White,
                                FontAttributes = FontAttributes.Bold,
                                FontSize = 12,
                                VerticalTextAlignment = TextAlignment.Center,
                                HorizontalTextAlignment = TextAlignment.Center,

                            };
                            // ParseExact with the invariant culture needs Day in exactly this
                            // shape with English names, for example "Mon 05 Feb 24", which parses
                            // to 5 February 2024. Anything else throws FormatException into the
                            // inner catch. Convert.ToDateTime of a DateTime returns the same
                            // value.
                            var parsedDate = Convert.ToDateTime(DateTime.ParseExact(days[i].Day, "ddd dd MMM yy", CultureInfo.InvariantCulture));
                            // Formatting uses the current culture, so the day and month names
                            // follow the device language even though parsing required invariant
                            // names.
                            string formattedDate = String.Format("{0:ddd dd-MMM}", parsedDate);
                            String firstPart = String.Format("{0:ddd}", parsedDate);
                            int dayCount = firstPart.Length + 1;
                            // The day name plus its space, whatever its length in the culture. For
                            // "Mon 05-Feb" (10 characters) this gives Substring(4, 6) = "05-Feb".
                            int length =formattedDate.Length- dayCount;
                            string restPart = formattedDate.Substring(dayCount, length);


                            // Only the day name goes on the top label. The "dd-MMM" remainder goes
                            // on the one below it.
                            dDate.Text = firstPart;
                            Date.Children.Add(dDate);
                            mDate.Text = restPart;
                            Date.Children.Add(mDate);

                            // The two date labels stack vertically in column 1, once per day. The
                            // bottom-anchored line added next shares the same cell and acts as
                            // that day's bottom border.
                            if (j == 0)
                            {
                                tableGrid.Children.Add(Date, 1, i);
                            }

                            //hrzline
                            StackLayout hrzLine = new StackLayout() { HorizontalOptions = LayoutOptions.FillAndExpand };
                            hrzLine.Children.Add(new BoxView
                            {
                                HeightRequest = 0.5,
                                VerticalOptions = LayoutOptions.End,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                Color = Color.FromHex("#CCCCCC"),
                            });
                            if (j == 0)
                            {
                                tableGrid.Children.Add(hrzLine, 1, i);
                            }

                            // PrjCode
                            Label PrjCode = new Label()
                            { 
                                HorizontalOptions=LayoutOptions.Start,
                                TextColor = AppInfo.RequestedTheme == AppTheme.Light ? Color.Black : Color.White,
                                FontSize = 12,
                                Margin = new Thickness(2, 5),
                                VerticalTextAlignment = TextAlignment.Center,
                                HorizontalTextAlignment = TextAlignment.Start,
                                LineBreakMode = LineBreakMode.WordWrap,

                            };
                            // Calling ToString on a null Project_Task throws, which ends the build
                            // through the inner catch.
                            PrjCode.Text = days[i].ProjectDetails[j].Project_Task.ToString();

                            // The text goes in row j of the per-day grid. Adding at index j makes
                            // the grid grow its rows as needed.
                            ProjectCodeTaskGrid.Children.Add(PrjCode, 0, j);


                            // With a single entry, the separator is a stack with a height request
                            // of 45, placed in the same cell as the text. With more entries, a
                            // filling stack is used instead, so each row's height comes from its
                            // wrapped text.
                            if (days[i].ProjectDetails.Count == 1)
                            {
                                //Separator
                                StackLayout haftVlineSeparator = new StackLayout() { HeightRequest=45,HorizontalOptions = LayoutOptions.FillAndExpand };
                                // The -5 horizontal margin cancels ProjectCodeTaskGrid's margin of
                                // 5, so the line runs the full width of column 3.
                                haftVlineSeparator.Children.Add(new BoxView
                                {
                                    HeightRequest = 0.5,
                                    Margin = new Thickness(-5, 0),
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    Color = Color.FromHex("#CCCCCC"),
                                });

                                ProjectCodeTaskGrid.Children.Add(haftVlineSeparator, 0, j);



                              

                                // The per-day project grid goes in column 3 of the day's row. The
                                // same placement is made on every entry pass.
                                tableGrid.Children.Add(ProjectCodeTaskGrid, 3, i);
                            }
                            else
                            {
                                // Separator
                                StackLayout hrzLine1 = new StackLayout() { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };

                                hrzLine1.Children.Add(new BoxView
                                {
                                    HeightRequest = 0.5,
                                    Margin = new Thickness(-5, 0),
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    Color = Color.FromHex("#CCCCCC"),
                                });
                                ProjectCodeTaskGrid.Children.Add(hrzLine1, 0, j);
                                tableGrid.Children.Add(ProjectCodeTaskGrid, 3, i);
                            }
                            //hours
                            Label Hrs = new Label()
                            {
                                HorizontalOptions = LayoutOptions.Center,
                                VerticalOptions = LayoutOptions.Center,
                                TextColor = AppInfo.RequestedTheme == AppTheme.Light ? Color.Black : Color.White,
                                FontSize = 12,
                                VerticalTextAlignment = TextAlignment.Center,
                                HorizontalTextAlignment = TextAlignment.Center,
                                Padding = new Thickness(1, 0, 1, 0),
                            };
                            // Hours are shown as their default ToString text, with no fixed number
                            // format.
                            Hrs.Text =  days[i].ProjectDetails[j].Hours.ToString();


                            // Only the exact string "1" marks an entry as flagged. Any other
                            // value, including null, leaves the hours cell unhighlighted.
                            if (days[i].ProjectDetails[j].RedFlag == "1")
                            {
                                Hrs.BackgroundColor = Color.FromHex(UIConfigDataModel.Tuple.OldHrsColorCode);
                            }
                            // The hours go in row j, the same index as the entry's project text in
                            // ProjectCodeTaskGrid.
                            InnerGrid.Children.Add(Hrs, 0, j);
                            // This uses the same two separator shapes as the project column, a
                            // fixed 45 for one entry and filling otherwise, but without the -5
                            // margin.
                            if (days[i].ProjectDetails.Count == 1)
                            {
                                //Separator
                                StackLayout hrzLine2 = new StackLayout() { HeightRequest=45, HorizontalOptions = LayoutOptions.FillAndExpand };
                                hrzLine2.Children.Add(new BoxView
                                {
                                    HeightRequest = 0.5,
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    Color = Color.FromHex("#CCCCCC"),
                                });

                                InnerGrid.Children.Add(hrzLine2, 0, j);

                                tableGrid.Children.Add(InnerGrid, 5, i);
                            }
                            else
                            {
                                //Separator
                                StackLayout hrzLine2 = new StackLayout() { HorizontalOptions = LayoutOptions.FillAndExpand,VerticalOptions=LayoutOptions.FillAndExpand };
                                hrzLine2.Children.Add(new BoxView
                                {
                                    HeightRequest = 0.5,
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    Color = Color.FromHex("#CCCCCC"),
                                });
                                InnerGrid.Children.Add(hrzLine2, 0, j);

                                tableGrid.Children.Add(InnerGrid, 5, i);
                            }
                        }




                        // The vertical dividers fill the narrow absolute columns 2, 4, 6 and 8 of
                        // this day's row. They are added after the entry loop, so there is one of
                        // each per day whatever the entry count.
                        BoxView vLine1 = new BoxView() { WidthRequest = 1, BackgroundColor = Color.FromHex("#CCCCCC"), VerticalOptions = LayoutOptions.FillAndExpand };
                        tableGrid.Children.Add(vLine1, 2, i);

                        BoxView vLine2 = new BoxView() { WidthRequest = 1, Color = Color.FromHex("#CCCCCC"), BackgroundColor = Color.Yellow, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.Center };
                     

                        // This divider sits between the project column and the hours column.
                        tableGrid.Children.Add(vLine2, 4, i);

                      

                        BoxView vLine3 = new BoxView() { WidthRequest = 1, Color = Color.FromHex("#CCCCCC"), BackgroundColor = Color.Yellow, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.Center };
                        tableGrid.Children.Add(vLine3, 6, i);



                        Label TotalHoursInHours = new Label()
                        {
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            TextColor = AppInfo.RequestedTheme == AppTheme.Light ? Color.Black : Color.White,
                            FontSize = 12,
                            VerticalTextAlignment = TextAlignment.Center,
                            HorizontalTextAlignment = TextAlignment.Center,
                           
                        };
                        // The day total comes from TotalHoursForDay as given, not from a sum of
                        // the entries' Hours, so it shows whatever the data holds.
                        TotalHoursInHours.Text = days[i].TotalHoursForDay.ToString();
                        tableGrid.Children.Add(TotalHoursInHours, 7, i);

                        //hrzline
                        StackLayout hrzLine3 = new StackLayout() { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
                            hrzLine3.Children.Add(new BoxView
                            {
                                HeightRequest = 0.5,
                                VerticalOptions = LayoutOptions.End,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                
                                Color = Color.FromHex("#CCCCCC"),
                            });
                            // This stack shares the total label's cell in column 7 and draws that
                            // cell's horizontal line.
                            tableGrid.Children.Add(hrzLine3, 7, i);

                        BoxView vLine4 = new BoxView() { WidthRequest = 1,BackgroundColor = Color.FromHex("#CCCCCC"), VerticalOptions = LayoutOptions.FillAndExpand };
                        
                        // Column 8 holds the right outer border of the table for this row.
                        tableGrid.Children.Add(vLine4, 8, i);





                    }

                    // The grand total is set once, after all days are drawn, from
                    // DataModel.TotalHours rather than from the rows. If an exception occurs in
                    // the loop, this line is skipped.
                    TotalHoursValue.Text = DataModel.TotalHours;
                }
                catch (Exception ex)
                {
                    // Errors in the row build are reported to App Center Crashes and swallowed, so
                    // the control still appears with the rows built so far.
                    Crashes.TrackError(ex);
                }
            }
            catch (Exception ex)
            {
                // This catch covers failures before the loop, such as in InitializeComponent or
                // while applying the configured color. When one occurs, the marker visibility and
                // all rows are left unset.
                Crashes.TrackError(ex);
            }
        }
    }
}
