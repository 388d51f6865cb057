using BrariTix.BridaRia;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlnoNor.Commands.AuxiliaryCommands.RenameAllBlock
{
    internal class BlockRenameTemplate
    {
        private const char OpenToken = '<';
        private const char CloseToken = '>';
        private const int GreedyMatchThreshold = 16;

        private readonly BlockRenameTemplateItem[] _sourceItems;
        private readonly BlockRenameTemplateItem[] _targetItems;
        private readonly string _sourcePattern;
        BlockRenameTemplate(string sourcePattern, IEnumerable<BlockRenameTemplateItem> sourceItems, IEnumerable<BlockRenameTemplateItem> targetItems)
        {
            _sourcePattern = sourcePattern;
            _sourceItems = sourceItems.ToArray();
            _targetItems = targetItems.ToArray();
        }

        public static bool Create(string oldPattern, string newPattern, bool useLocalizedText,
            out BlockRenameTemplate template, out string error)
        {
            template = null;
            if (string.IsNullOrEmpty(oldPattern))
            {
                error = useLocalizedText ? "How did you break this!" : "Source pattern is empty";
                return false;
            }

            if (string.IsNullOrEmpty(newPattern))
            {
                error = useLocalizedText ? "How did you break this!" : "Target pattern is empty";
                return false;
            }

            if (!BlockRenameTemplate.ParseNamePattern(oldPattern, useLocalizedText, out var sourceTokens, out error))
            {
                return false;
            }
            if (!BlockRenameTemplate.ParseNamePattern(newPattern, useLocalizedText, out var targetTokens, out error))
            {
                return false;
            }

            if (targetTokens.Count > 0)
            {
                foreach (var targetToken in targetTokens)
                {
                    if (targetToken.Type == BlockRenameTemplateItemType.Index && targetToken.Index >= sourceTokens.Count(t => t.Type != BlockRenameTemplateItemType.Static))
                    {
                        error = useLocalizedText ? $"Target Token <{targetToken.Index}> Index Referenece error!" : $"<{targetToken.Index}> is out of range!";
                        return false;
                    }
                }
            }

            template = new BlockRenameTemplate(oldPattern, sourceTokens, targetTokens);
            return true;
        }
        public bool GetNewName(InstanceName instanceName, bool useLocalizedText, out string result, out string error)
        {
            error = null;
            result = Statics.EmptyText;
            foreach (var item in _targetItems)
            {
                if (item.Type == BlockRenameTemplateItemType.Static)
                {
                    result += item.StaticText;
                }
                else if (item.Type == BlockRenameTemplateItemType.Index)
                {
                    var index = item.Index;
                    if (index < instanceName.Captures.Count)
                    {
                        result += instanceName.Captures[index].StaticText;
                    }
                    else
                    {
                        error = useLocalizedText ? $"Could not access Token Properety <{index}>" : $"Token Property <{index}> is out of range!";
                        return false;
                    }
                }
                else
                {
                    error = useLocalizedText ? "Only text and token references are allowed in the new name!" : "Unsupported token in target pattern";
                    return false;
                }
            }

            return true;
        }
        public bool Match(string str, bool useLocalizedText, out string error, out InstanceName matchedName)
        {
            str = str.Trim();
            error = null;
            matchedName = new InstanceName();

            if (string.IsNullOrEmpty(str))
            {
                error = useLocalizedText ? "Empty block name given!" : "Block Name is Empty";
                return false;
            }

            if (_sourceItems.Length == 0)
            {
                error = useLocalizedText ? $"You broke it..." : $"{Statics.EmptyText}";
                return false;
            }

            if (str.Contains(OpenToken) || str.Contains(CloseToken))
            {
                error = useLocalizedText ? "Bracket in Block Name!" : "Found bracket in Block Name (-just replace!)";
                return false;
            }

            return Match(str, _sourceItems, matchedName);
        }


        static bool ParseNamePattern(string pattern, bool useLocalizedText,
            out List<BlockRenameTemplateItem> items,
            out string error
        )
        {
            items = new List<BlockRenameTemplateItem>();
            error = null;

            if (pattern.Count(c => c == OpenToken) != pattern.Count(c => c == CloseToken))
            {
                error = useLocalizedText ? $"Mismatched bracket count!" : "";
                return false;
            }

            var i = 0;
            while (i < pattern.Length)
            {
                if (pattern[i] != OpenToken)
                {
                    var oldIndex = i;
                    while (i < pattern.Length && pattern[i] != OpenToken) { i++; }

                    var staticText = pattern.Substring(oldIndex, i - oldIndex);
                    if(!string.IsNullOrEmpty(staticText))
                        items.Add(new BlockRenameTemplateItem(staticText));

                    continue;
                }

                var nextClose = pattern.IndexOf(CloseToken, i);
                if (nextClose == -1)
                {
                    error = useLocalizedText
                        ? $"Invalid bracket pair at :{i} / could not find closing "
                        : $"Found {OpenToken} at {i} without any {CloseToken} following!";
                    return false;
                }

                if (!ParseNamePatternItem(pattern.Substring(i + 1, nextClose - i - 1), useLocalizedText, out var item,
                        out error))
                {
                    return false;
                }

                items.Add(item);
                i = nextClose + 1;
            }

            return true;
        }
        static bool ParseNamePatternItem(string token, bool useLocalizedText,
        out BlockRenameTemplateItem item, out string error)
        {
            item = default;
            error = default;
            if (token.Length == 1)
            {
                switch (token)
                {
                    case Statics.Wildcard:
                        item = new BlockRenameTemplateItem(BlockRenameTemplateItemType.Wildcard);
                        return true;

                    case Statics.ZeroOrMore:
                        item = new BlockRenameTemplateItem(BlockRenameTemplateItemType.Number);
                        return true;

                    case Statics.WhiteSpace:
                        item = new BlockRenameTemplateItem(BlockRenameTemplateItemType.Whitespace);
                        return true;

                    case Statics.ForwardSlash:
                        item = new BlockRenameTemplateItem(BlockRenameTemplateItemType.Slash);
                        return true;

                    case Statics.LetterOptional:
                    case Statics.LetterOptLo:
                        item = new BlockRenameTemplateItem(BlockRenameTemplateItemType.Letter);
                        return true;

                    default:
                        if (int.TryParse(token, out var index))
                        {
                            if (index > 0)
                            {
                                item = new BlockRenameTemplateItem(index - 1);
                                return true;
                            }
                        }

                        error = useLocalizedText
                                ? $"Invalid block name component: {token} (how did you bypass the UI???)"
                                : $"{Statics.ArbPatternError}{token}{Statics.ArbPatternErrorFollow}";
                        return false;
                }
            }

            var itemType = BlockRenameTemplateItemType.None;
            foreach (var c in token)
            {
                BlockRenameTemplateItemType currentItem;
                switch (c)
                {
                    case '0':
                        currentItem = BlockRenameTemplateItemType.Number;
                        break;

                    case ' ':
                        currentItem = BlockRenameTemplateItemType.Whitespace;
                        break;

                    case '/':
                        currentItem = BlockRenameTemplateItemType.Slash;
                        break;

                    case '*':
                        currentItem = BlockRenameTemplateItemType.Wildcard;
                        break;

                    case 'Z':
                    case 'z':
                        currentItem = BlockRenameTemplateItemType.Letter;
                        break;


                    default:
                        if(int.TryParse(token, out var index))
                        {
                            if (index > 0)
                            {
                                item = new BlockRenameTemplateItem(index - 1);
                                return true;
                            }
                        }

                        error = useLocalizedText
                            ? string.Format(Statics.TemplateParserErrorFormat_0,c)
                            : string.Format(Statics.ArbTemplateError_0,c);
                        return false;
                }
                itemType |= currentItem;
            }
            item = new BlockRenameTemplateItem(itemType);
            return true;
        }

        #region Matching Function

        private bool Match(string str, BlockRenameTemplateItem[] items, InstanceName matchedName)
        {
            var strIndex = 0;
            var itemIndex = 0;

            while (itemIndex < items.Length && strIndex < str.Length)
            {
                var current = items[itemIndex];
                var next = itemIndex + 1 < items.Length
                            ? items[itemIndex + 1]
                            : default(BlockRenameTemplateItem);


                if (current.Type == BlockRenameTemplateItemType.Static)
                {
                    if (!Match(str, ref strIndex, current.StaticText))
                        return false;

                    itemIndex++;
                    continue;
                }
                else
                {
                    var oldStrIndex = strIndex;
                    if (!Match(str, ref strIndex, current, next))
                        return false;

                    var staticText = str.Substring(oldStrIndex, strIndex - oldStrIndex);

                    matchedName.Captures.Add(current.With(staticText));

                    itemIndex++;

                    continue;
                }
            }

            return itemIndex == items.Length && strIndex == str.Length;
        }
        private bool Match(string str, ref int strIndex, string text)
        {
            if (strIndex + text.Length > str.Length)
                return false;

            if (str.Substring(strIndex, text.Length) != text)
                return false;

            strIndex += text.Length;
            return true;
        }
        private bool Match(string str, ref int strIndex, BlockRenameTemplateItem item, BlockRenameTemplateItem next)
        {
            var any = false;

            // consume every matching character
            if (next.IsAlwaysOptional || (int)item.Type < GreedyMatchThreshold)
            {
                while (strIndex < str.Length && IsMatch(str[strIndex], item.Type))
                {
                    strIndex++;
                    any = true;
                }
                return any;
            }

            // stop as soon as the following static text matches
            if (next.Type == BlockRenameTemplateItemType.Static)
            {
                var nextText = next.StaticText;
                while (strIndex < str.Length)
                {
                    if (!IsMatch(str[strIndex], item.Type))
                        return any;

                    strIndex++;
                    any = true;

                    var nextStrIndex = strIndex;
                    if (Match(str, ref nextStrIndex, nextText))
                        return any;
                }
                return any;
            }

            // stop as soon as the following character fits the next item
            while (strIndex < str.Length)
            {
                var c = str[strIndex];
                var following = strIndex + 1 < str.Length ? str[strIndex + 1] : '\0';
                if (IsMatch(following, next.Type) && IsMatch(c, item.Type))
                {
                    any = true;
                    strIndex++;
                    return any;
                }

                if (!IsMatch(c, item.Type))
                    return any;

                strIndex++;
                any = true;
            }

            return any;
        }
        private bool IsMatch(char c, BlockRenameTemplateItemType pattern)
        {
            if (c == '\0')
                return false;

            if (pattern.HasFlag(BlockRenameTemplateItemType.Wildcard))
                return true;

            if (pattern.HasFlag(BlockRenameTemplateItemType.Number) && char.IsDigit(c))
                return true;

            if (pattern.HasFlag(BlockRenameTemplateItemType.Whitespace) && char.IsWhiteSpace(c))
                return true;

            if (pattern.HasFlag(BlockRenameTemplateItemType.Slash) && IsSlash(c))
                return true;

            if (pattern.HasFlag(BlockRenameTemplateItemType.Letter) && IsLetter(c))
                return true;

            return false;
        }
        private bool IsSlash(char c)
        {
            return !char.IsLetterOrDigit(c) && !char.IsWhiteSpace(c) && !IsLetterCategory(c);
        }
        private bool IsLetter(char c)
        {
            return char.IsLetter(c) || IsLetterCategory(c);
        }
        private bool IsLetterCategory(char c)
        {
            var category = System.Globalization.CharUnicodeInfo.GetUnicodeCategory(c);
            return category == System.Globalization.UnicodeCategory.UppercaseLetter ||
                   category == System.Globalization.UnicodeCategory.LowercaseLetter ||
                   category == System.Globalization.UnicodeCategory.TitlecaseLetter ||
                   category == System.Globalization.UnicodeCategory.ModifierLetter ||
                   category == System.Globalization.UnicodeCategory.OtherLetter ||
                   category == System.Globalization.UnicodeCategory.LetterNumber;
        }
        #endregion
        public override string ToString()
        {
            return $"{Statics.BracketOpen}{_sourcePattern}{Statics.FollowsSquareBracket}" + 
                string.Join(Statics.CommaWhitespace, _sourceItems) +
                Statics.BracketClose;
        }
    }
    internal readonly struct BlockRenameTemplateTranslation
    {
        public string OldName { get; }
        public string NewName { get; }
        public BlockRenameTemplateTranslation(string oldName, string newName)
        {
            OldName = oldName;
            NewName = newName;
        }

        public override string ToString()
        {
            return $"{Statics.BracketOpen}{OldName}{Statics.FollowsCurlyBracket}{NewName}{Statics.BracketClose}";
        }
    }
    internal class InstanceName
    {
        public List<BlockRenameTemplateItem> Captures { get; } = new List<BlockRenameTemplateItem>();

    }
    internal readonly struct BlockRenameTemplateItem
    {
        private readonly BlockRenameTemplateItemType _type;
        private readonly string _staticText;
        private readonly int _index;

        public BlockRenameTemplateItemType Type => _type;
        public string StaticText => _staticText;
        public int Index => _index;

        public bool IsAlwaysOptional =>
                this.Type == BlockRenameTemplateItemType.None
            && this.StaticText == null;

        public BlockRenameTemplateItem With(string newStaticText)
        {
            return new BlockRenameTemplateItem(this.Type, newStaticText);
        }

        public BlockRenameTemplateItem(int index)
        {
            _type = BlockRenameTemplateItemType.Index;
            _staticText = default;
            _index = index;
        }
        public BlockRenameTemplateItem(string staticText)
        {
            _type = BlockRenameTemplateItemType.Static;
            _staticText = staticText;
            _index = 0;
        }
        private BlockRenameTemplateItem(BlockRenameTemplateItemType type, string staticText)
        {
            _type = type;
            _staticText = staticText;
            _index = 0;
        }
        public BlockRenameTemplateItem(BlockRenameTemplateItemType type)
        {
            _type = type;
            _staticText = default;
            _index = 0;
        }

        public override string ToString()
        {
            if (this.Type == BlockRenameTemplateItemType.Static)
            {
                return string.Format(Statics.ContatinsString_2,this.Type,this.StaticText);
            }
            else
            {
                return string.Format(Statics.Contains_1,this.Type);
            }
        }
    }
}
