/*
 * Immutable description of a print job's layout and image conversion, assembled through the fluent
 * Builder. At construction the pages and copies are unrolled into a flat sequence of elements that
 * alternate dividers and pages: even element indexes are dividers, odd ones are pages, and the
 * sequence starts and ends with a divider. PageOrder, Dividers and DivSizes hold that sequence,
 * and the element accessors map an element index onto them by halving it. ImageConverterConfig
 * decides from a luminance threshold which pixels count as dark, and DividerConfig supplies either
 * one uniform page divider or a per-gap list with sizes in millimetres.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Valrenia.POVX.Logs;

namespace Valrenia.POVX.Printers.Print
{
    public class PrintConfig
    {
        /// <summary>
        /// Offsets, margins and mirroring are stored as given; only the threshold is validated and
        /// rescaled.
        /// </summary>
        public class ImageConverterConfig
        {
            public int XOffset { get; }

            public int YOffset { get; }

            public int LeftMargin { get; }

            public int RightMargin { get; }

            public bool Mirrored { get; }

            private readonly int lightnessThreshold;

            public ImageConverterConfig(int xOffset, int yOffset, int leftMargin, int rightMargin,
                int lightnessThresholdPercent, bool mirrored)
            {
                if (lightnessThresholdPercent < 0 || lightnessThresholdPercent > 100)
                {
                    throw new ArgumentException($"Threshold should be in [0..100] range",
                        nameof(lightnessThresholdPercent));
                }

                // Scales the percentage to the 0..2,550,000 range of the weighted sum in
                // IsBelowThreshold, whose weights add up to 10,000, giving 255 * 100 * percent.
                // Example: 70% gives 1,785,000.
                this.lightnessThreshold = (int)(255.0 * 100 * 100 * lightnessThresholdPercent / 100);
                this.XOffset = xOffset;
                this.YOffset = yOffset;
                this.LeftMargin = leftMargin;
                this.RightMargin = rightMargin;
                this.Mirrored = mirrored;
            }

            public bool IsBelowThreshold(int colorRGB)
            {
                // Reads the low 24 bits as 0xRRGGBB, and higher bits such as alpha are ignored.
                // The weights are the Rec. 709 luma coefficients times 10,000. Example: gray
                // 128,128,128 sums to 1,280,000, below the 70% threshold, so it counts as dark;
                // white sums to 2,550,000 and is never below.
                var b = colorRGB & 0xFF;
                colorRGB >>= 8;
                var g = colorRGB & 0xFF;
                colorRGB >>= 8;
                var r = colorRGB & 0xFF;
                return r * 2126 + g * 7152 + b * 722 < lightnessThreshold;
            }

            public override string ToString()
            {
                return $"ImageConverterConfig:[Offsets:{XOffset},{YOffset};Margins:{LeftMargin},{RightMargin};" +
                       $"Mirror:{Mirrored}]";
            }
        }

        /// <summary>
        /// Works in one of two modes: a single PagesDivider between all pages, or
        /// CustomPageDividers with DividerSizesMm for each gap, in which case PagesDivider is None.
        /// </summary>
        public class DividerConfig
        {
            public SplitLineEnum PagesDivider { get; }
            public SplitLineEnum CopiesDivider { get; }
            public SplitLineEnum Before { get; }
            public SplitLineEnum After { get; }
            public IList<SplitLineEnum> CustomPageDividers { get; }
            public IList<float> DividerSizesMm { get; }

            public DividerConfig(SplitLineEnum pagesDivider, SplitLineEnum copiesDivider,
                SplitLineEnum cutBefore, SplitLineEnum cutAfter)
            {
                PagesDivider = pagesDivider;
                CustomPageDividers = null;
                DividerSizesMm = null;
                CopiesDivider = copiesDivider;
                Before = cutBefore;
                After = cutAfter;
            }

            public DividerConfig(IList<SplitLineEnum> pagesDividers, IList<float> dividerSizesMm,
                SplitLineEnum copiesDivider, SplitLineEnum cutBefore,
                SplitLineEnum cutAfter)
            {
                PagesDivider = SplitLineEnum.None;
                CustomPageDividers = pagesDividers;
                DividerSizesMm = dividerSizesMm;
                CopiesDivider = copiesDivider;
                Before = cutBefore;
                After = cutAfter;
            }

            public SplitLineEnum GetDividerBefore(int pageIndex)
            {
                // pageIndex is the 1-based index of the page after the gap, so the divider before
                // page 1 is entry 0 of the custom list.
                return (CustomPageDividers == null) ? PagesDivider : (CustomPageDividers[pageIndex - 1]);
            }

            public int GetDividerSizeBefore(int pageIndex) // In pixels
            {
                // Converts millimetres at 8 pixels per mm with rounding, so 2.5 mm gives 20 px.
                // Uniform mode has no sizes and returns 0.
                return (DividerSizesMm == null) ? 0 : (int)Math.Round(8 * DividerSizesMm[pageIndex - 1]);
            }
        }

        public bool IsDieCut { get; }

        public int PagesCount { get; }

        public int CopiesCount { get; }

        private readonly DividerConfig dividerConfig;

        public SplitLineEnum PagesDivider => dividerConfig.PagesDivider;

        public SplitLineEnum CopiesDivider => dividerConfig.CopiesDivider;

        public ImageConverterConfig ConverterConfig { get; }

        public bool AutoQueue { get; }

        // which images will be displayed in the wich order
        public IReadOnlyList<int> PageOrder { get; }

        // list of dividers between pages - cut lines and copies divider should go here
        public IReadOnlyList<SplitLineEnum> Dividers { get; }

        // list of the size divider (in pixels) between pages 
        public IReadOnlyList<int> DivSizes { get; }

        private PrintConfig(bool isDieCut, int pages, int copies, DividerConfig dividerConfig,
            ImageConverterConfig convConfig, bool autoQueue = true)
        {
            IsDieCut = isDieCut;
            PagesCount = pages;
            CopiesCount = copies;
            this.dividerConfig = dividerConfig;
            ConverterConfig = convConfig;
            AutoQueue = autoQueue;

            // The capacities are only hints; the finished Dividers and DivSizes hold pages *
            // copies + 1 entries, one more than PageOrder.
            var dividers = new List<SplitLineEnum>(pages * copies - 1);
            var divSizes = new List<int>(pages * copies - 1);
            var pageOrder = new List<int>(pages * copies);

            // Example with 2 pages and 2 copies: PageOrder is [0,1,0,1] and Dividers is [Before,
            // page divider, CopiesDivider, page divider, After], which gives 9 elements in all:
            // divider, page 0, divider, page 1, and so on.
            dividers.Add(dividerConfig.Before);
            divSizes.Add(0);

            for (int copy = 0; copy < copies; copy++)
            {
                if (copy != 0)
                {
                    // Dividers between copies always have size 0; only the gaps between pages can
                    // carry custom sizes.
                    dividers.Add(dividerConfig.CopiesDivider);
                    divSizes.Add(0);
                }

                for (int page = 0; page < pages; page++)
                {
                    if (page != 0)
                    {
                        dividers.Add(dividerConfig.GetDividerBefore(page));
                        divSizes.Add(dividerConfig.GetDividerSizeBefore(page));
                    }

                    pageOrder.Add(page);
                }
            }

            dividers.Add(dividerConfig.After);
            divSizes.Add(0);
            this.PageOrder = new ReadOnlyCollection<int>(pageOrder);
            this.Dividers = new ReadOnlyCollection<SplitLineEnum>(dividers);
            this.DivSizes = new ReadOnlyCollection<int>(divSizes);
            PLog.V("PrintConfig created");
        }

        public PrintCompletion CompletionFromInt(int completedElements)
        {
            // Pairs the count of completed elements with this job's page and copy counts.
            return new PrintCompletion(completedElements, PagesCount, CopiesCount);
        }

        public int GetElementsCount()
        {
            // Pages times copies, doubled for the page-divider alternation, plus the closing
            // divider; 2 pages and 2 copies give 9.
            return PagesCount * CopiesCount * 2 + 1;
        }

        public int GetPageIndexAtElement(int elementIndex)
        {
            // For a page element i (odd), i / 2 is its position in PageOrder, so element 5 maps to
            // PageOrder[2]. Indexes past the end return -1.
            var index = elementIndex / 2;
            if (index < 0 || index >= PageOrder.Count)
            {
                return -1;
            }

            return PageOrder[index];
        }

        public SplitLineEnum GetDividerAtElement(int elementIndex)
        {
            if (elementIndex >= GetElementsCount() || elementIndex < 0)
            {
                return SplitLineEnum.None;
            }

            // For a divider element i (even), i / 2 is its position in Dividers, so element 4 maps
            // to Dividers[2]. Out-of-range indexes return None.
            return Dividers[elementIndex / 2];
        }

        public int GetDivSizeAtElement(int elementIndex)
        {
            if (elementIndex >= GetElementsCount() || elementIndex < 0)
            {
                return 0;
            }

            // Uses the same mapping as GetDividerAtElement but over DivSizes; out-of-range indexes
            // return 0.
            return DivSizes[elementIndex / 2];
        }

        public bool IsDivider(int elementIndex)
        {
            // Tests only the lowest bit and does not check the index against GetElementsCount.
            return (elementIndex & 1) == 0;
        }

        public override string ToString()
        {
            return
                $"{(IsDieCut ? "DieCut" : "Endless")},Pages={PagesCount},Copies={CopiesCount}," +
                $"PageOrder:[{string.Join(",", PageOrder)}];Dividers:[{string.Join(",", ListDividers())}];" +
                $"ICC:{ConverterConfig}";
        }

        private IEnumerable<string> ListDividers()
        {
            int i = 0;

            // Walks Dividers and DivSizes together and shows a size only when it is non-zero, in
            // the form divider:size.
            foreach (var div in Dividers)
            {
                var ds = DivSizes[i++];
                yield return ds == 0 ? div.ToString() : $"{div}:{ds}";
            }
        }
        
        public static Builder New(bool isDieCut = false)
        {
            return new Builder(isDieCut);
        }

        /// <summary>
        /// Defaults are one page, one copy, Cut before the first page, nothing after the last, a
        /// 70% threshold, and no offsets, margins or mirroring.
        /// </summary>
        public class Builder
        {
            private readonly bool isDieCut;
            private int pagesCount = 1;
            private int copiesCount = 1;
            private SplitLineEnum pagesDivider = SplitLineEnum.None;
            private SplitLineEnum copiesDivider = SplitLineEnum.None;
            private SplitLineEnum cutBefore = SplitLineEnum.Cut;
            private SplitLineEnum cutAfter = SplitLineEnum.None;
            private IList<SplitLineEnum> customDividers;
            private IList<float> dividerSizes;
            private bool mirrored = false;
            private int xOffset = 0;
            private int yOffset = 0;
            private int leftMargin = 0;
            private int rightMargin = 0;
            private int lightnessThresholdPercent = 70;

            public Builder(bool isDieCut)
            {
                this.isDieCut = isDieCut;
            }

            public PrintConfig Build()
            {
                // Custom mode is chosen whenever SetPagesCount stored custom dividers; the uniform
                // pagesDivider is then ignored.
                DividerConfig dividerConfig = customDividers == null
                    ? new DividerConfig(pagesDivider, copiesDivider, cutBefore, cutAfter)
                    : new DividerConfig(customDividers, dividerSizes, copiesDivider, cutBefore, cutAfter);
                return new PrintConfig(isDieCut, pagesCount, copiesCount, dividerConfig,
                    new ImageConverterConfig(xOffset, yOffset, leftMargin, rightMargin, lightnessThresholdPercent,
                        mirrored));
            }

            private SplitLineEnum Filter(SplitLineEnum divider)
            {
                // For die-cut stock, every divider except Cut becomes None. Only page and copy
                // dividers pass through here; SetDividerBefore and SetDividerAfter store their
                // values as given.
                return isDieCut && divider != SplitLineEnum.Cut ? SplitLineEnum.None : divider;
            }

            public Builder SetPagesCount(int count, SplitLineEnum divider = SplitLineEnum.None)
            {
                return SetPagesCount(count, divider, null, null);
            }

            public Builder SetPagesCount(int count, IList<SplitLineEnum> customDividers, IList<float> dividerSizes)
            {
                return SetPagesCount(count, SplitLineEnum.None, customDividers, dividerSizes);
            }

            private Builder SetPagesCount(int count, SplitLineEnum divider = SplitLineEnum.None,
                IList<SplitLineEnum> customDividers = null, IList<float> dividerSizes = null)
            {
                // A count of 1 ignores all divider arguments and leaves earlier divider settings
                // in place. For more pages, each custom list needs exactly count - 1 entries, so 3
                // pages need 2 dividers and 2 sizes.
                if (count < 1) throw new ArgumentException("Pages count can't be < 1", nameof(count));
                if (count > 1)
                {
                    if (customDividers == null)
                    {
                        pagesDivider = Filter(divider);
                    }
                    else
                    {
                        if (dividerSizes == null)
                            throw new ArgumentException(
                                "If customDividers are set, dividerSizes should also be provided",
                                nameof(dividerSizes));
                        var divCount = count - 1;
                        if (customDividers.Count != divCount || dividerSizes.Count != divCount)
                        {
                            throw new ArgumentException($"For {count} pages" +
                                                        $", {divCount} dividers are expected in {nameof(customDividers)} and {nameof(dividerSizes)} arguments.");
                        }

                        this.customDividers = customDividers;
                        this.dividerSizes = dividerSizes;
                    }
                }

                pagesCount = count;
                return this;
            }

            public Builder SetCopiesCount(int count, SplitLineEnum divider = SplitLineEnum.None)
            {
                if (count < 1) throw new ArgumentException("Copies count can't be < 1", nameof(count));
                // The divider is stored only when there is more than one copy.
                if (count > 1)
                {
                    copiesDivider = Filter(divider);
                }

                copiesCount = count;
                return this;
            }

            public Builder SetMirrored(bool mirrored)
            {
                this.mirrored = mirrored;
                return this;
            }

            public Builder SetOffsets(int xOffset, int yOffset)
            {
                this.xOffset = xOffset;
                this.yOffset = yOffset;
                return this;
            }

            public Builder SetOffsetsMm(float xOffsetMm, float yOffsetMm)
            {
                // Uses 8 pixels per millimetre with rounding, so 1.3 mm becomes 10 px.
                this.xOffset = (int)Math.Round(xOffsetMm * 8);
                this.yOffset = (int)Math.Round(yOffsetMm * 8);
                PLog.V($"Offsets mm->px: {xOffsetMm}->{xOffset}, {yOffsetMm}->{yOffset}");
                return this;
            }

            public Builder SetMargins(int leftMargin, int rightMargin)
            {
                // Margins must be non-negative; offsets have no such check.
                if (leftMargin < 0)
                    throw new ArgumentException("Margin should be >=0", nameof(leftMargin));
                if (rightMargin < 0)
                    throw new ArgumentException("Margin should be >=0", nameof(rightMargin));
                this.leftMargin = leftMargin;
                this.rightMargin = rightMargin;
                return this;
            }

            // ReSharper disable once InconsistentNaming
            public Builder SetDividerBefore(SplitLineEnum cutBefore)
            {
                // Stored without Filter, so die-cut mode does not reset it.
                this.cutBefore = cutBefore;
                return this;
            }

            // ReSharper disable once InconsistentNaming
            public Builder SetDividerAfter(SplitLineEnum cutAfter)
            {
                this.cutAfter = cutAfter;
                return this;
            }
        }
    }
}
