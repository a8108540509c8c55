using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using System.Xml.XPath;

namespace Briretec.Mos.Core.Utils
{
    public static class MonXmlUtils
    {
        private const int MaxCdataInceptionDepth = 10;
        private const string NormalizationAttribute = "briretec-io-normalized";

        /// <summary>
        /// The key includes the namespace bindings because a compiled expression keeps the
        /// namespace context it was given; the same XPath with other prefixes needs its own entry.
        /// </summary>
        private static readonly MonLruCache<(int, string, string), XPathExpression> XpathCache = new MonLruCache<(int, string, string), XPathExpression>(1000);

        public static string Minify(this XmlDocument doc)
        {
            var sb = new StringBuilder();
            var settings = new XmlWriterSettings
            {
                Indent = false,
                NewLineHandling = NewLineHandling.None,
                OmitXmlDeclaration = true
            };

            using (var writer = XmlWriter.Create(sb, settings))
            {
                doc.Save(writer);
            }

            return sb.ToString();
        }

        /// <summary>
        ///     Предварительно вычисляет уникальный контекст пространства имен,
        ///     чтобы объединить его в ключ кэша.
        /// </summary>
        private static (string NsContextSignature, int NsCount) ExtractNamespaceContext(XmlNamespaceManager nsManager)
        {
            // Null and empty managers share one signature, so both reuse the same cached
            // expression.
            if (nsManager == null)
                return (string.Empty, 0);

            var nsScope = nsManager.GetNamespacesInScope(XmlNamespaceScope.ExcludeXml);
            int nsCount = nsScope.Count;

            if (nsCount == 0)
                return (string.Empty, 0);

            // Prefixes are sorted so that equal scopes give the same signature whatever the
            // enumeration order; for example {b→u2, a→u1} becomes "a=u1;b=u2;".
            var sortedPrefixes = new List<string>(nsScope.Keys);
            sortedPrefixes.Sort();

            var sb = new StringBuilder();
            foreach (var prefix in sortedPrefixes)
            {
                sb.Append(prefix);
                sb.Append('=');
                sb.Append(nsScope[prefix]);
                sb.Append(';');
            }

            return (sb.ToString(), nsCount);
        }

        /// <summary>
        ///     Выполняет XPath-запрос к XML-узлу и обрабатывает результаты, обеспечивая обнаружение и
        ///     нормализацию вложенных блоков CDATA, встроенных в текстовое содержимое.
        /// </summary>
        /// <param name="node">
        ///     Исходный <seealso cref="System.Xml.XmlNode" /> из которого нужно выполнить запрос.
        /// </param>
        /// <param name="userXpath">
        ///     Строка XPath для нахождения элементов. Можно указать другие ограничения к запросу
        ///     (например, <seealso cref="System.Xml.XmlNamespaceManager" />).
        /// </param>
        /// <param name="isSingleSelect">
        ///     Если установлено значение <c>true</c>, результат ограничивается первым найденным узлом, в противном случае
        ///     возвращаются все найденные узлы.
        /// </param>
        /// <param name="nsManager">
        ///     Необязательный <seealso cref="System.Xml.XmlNamespaceManager" />, содержащий действующие пространства имен XML,
        ///     используемые XPath для вашего запросы.
        /// </param>
        /// <returns>
        ///     Возвращается коллекция <seealso cref="XmlNode" />. Если ничего не найдено, возвращается пустая
        ///     коллекция.
        /// </returns>
        /// <exception cref="ArgumentNullException">Исходный узел равен нулю.</exception>
        /// <exception cref="ArgumentException">
        ///     userXpath — ноль или содержит только пробельные символы или у узла не задан
        ///     ownerDocument.
        /// </exception>
        /// <exception cref="InvalidOperationException">Максимальный лимит вложения CDATA превышен.</exception>
        private static IEnumerable<XmlNode> SelectNodesWithNestedCdataInternal(this XmlNode node, string userXpath, bool isSingleSelect, XmlNamespaceManager nsManager = null)
        {
            if (node == null)
            {
                throw new ArgumentNullException(nameof(node));
            }

            if (string.IsNullOrWhiteSpace(userXpath))
            {
                throw new ArgumentException(nameof(userXpath));
            }

            // An XmlDocument has no OwnerDocument of its own, so the node itself is used in that
            // case.
            var ownerDoc = node.OwnerDocument ?? node as XmlDocument;

            if (ownerDoc == null)
            {
                throw new ArgumentException("Can't get owner document of node");
            }

            // Вычисляем сигнатуру контекста пространств имён.
            var (nsContextSignature, nsCount) = ExtractNamespaceContext(nsManager);

            // Сборка ключа кэша.
            var cacheKey = (nsCount, userXpath, nsContextSignature);

            // Поиск или сборка скомпилированного выражения XPath.
            var expression = XpathCache.GetOrAdd(cacheKey, (key) =>
            {
                // Компилируем Xpath выражение через doc, а не через node.
                var expr = new XmlDocument().CreateNavigator().Compile(key.Item2);

                if (nsManager != null)
                {
                    expr.SetContext(nsManager);
                }

                return expr;
            });

            // Быстрый проход: документ уже нормализован.
            if (ownerDoc.DocumentElement != null && ownerDoc.DocumentElement.GetAttribute(NormalizationAttribute) == "true")
            {
                // The marker attribute is written on the root element only after the whole
                // document has been normalised, so later queries can skip normalisation.
                return GetNodesByExpression(isSingleSelect, node, expression); // Передаем скомпилированную expression.
            }

            // Сначала выполняем запрос без изменения документа: если узел найден,
            // нормализация не требуется.
            if (isSingleSelect)
            {
                // Only single selects try first; a multi select could find some matches and miss
                // others still hidden inside text.
                var results = GetNodesByExpression(isSingleSelect, node, expression);

                if (results.Any())
                {
                    return results;
                }
            }

            // Нормализация вложенных блоков CDATA.
            var isChanged = false;
            // This changes the caller's document in place: text that looks like markup is replaced
            // by parsed elements.
            NormalizeNodeAndChildren(node, ownerDoc, ref isChanged, 0);

            // Устанавливаем сигнатуру нормализации.
            if (node == ownerDoc || node == ownerDoc.DocumentElement)
                ownerDoc.DocumentElement?.SetAttribute(NormalizationAttribute, "true");

            // Если документ не изменился.
            if (!isChanged)
            {
                if (isSingleSelect)
                {
                    // Nothing was parsed, so a repeat of the earlier failed query would find
                    // nothing either.
                    return Array.Empty<XmlNode>();
                }
            }

            // Повторный запрос.
            return GetNodesByExpression(isSingleSelect, node, expression);
        }

        public static XmlNode SelectSingleNodeWithNestedCdata(this XmlNode node, string userXpath, XmlNamespaceManager nsManager = null)
        {
            return SelectNodesWithNestedCdataInternal(node, userXpath, true, nsManager).FirstOrDefault();
        }

        public static IEnumerable<XmlNode> SelectNodesWithNestedCdata(this XmlNode node, string userXpath, XmlNamespaceManager nsManager = null)
        {
            return SelectNodesWithNestedCdataInternal(node, userXpath, false, nsManager);
        }

        /// <summary>
        ///     Вспомогательный метод, который выполняет XPath-запрос и безопасно распаковывает данные.
        /// </summary>
        private static IEnumerable<XmlNode> GetNodesByExpression(bool isSingleSelect, XmlNode node, XPathExpression expression)
        {
            var navigator = node.CreateNavigator();

            if (isSingleSelect)
            {
                // For a single select the loop below still runs afterwards, so callers take only
                // the first element.
                var singleNode = (navigator.SelectSingleNode(expression) as IHasXmlNode)?.GetNode();

                if (singleNode == null)
                {
                    yield break;
                }

                yield return singleNode;
            }

            foreach (var item in navigator.Select(expression))
            {
                if (!(item is IHasXmlNode hasXmlNode))
                {
                    continue;
                }

                yield return hasXmlNode.GetNode();
            }
        }

        private static void NormalizeNodeAndChildren(XmlNode currentNode, XmlDocument ownerDoc, ref bool isChanged, int currentCdataDepth)
        {
            // A null child is also reported as the nesting limit being exceeded.
            if (currentNode == null || currentCdataDepth >= MaxCdataInceptionDepth)
            {
                throw new InvalidOperationException($"The maximum <![CDATA[...]]> nesting limit has been exceeded ({MaxCdataInceptionDepth}).");
            }

            var effectiveCdataLevel = currentCdataDepth;
            var firstChild = currentNode.FirstChild;

            if (firstChild != null && (firstChild.NodeType == XmlNodeType.CDATA || firstChild.NodeType == XmlNodeType.Text))
            {
                // InnerText joins all descendant text, and only the first child is checked for
                // being text or CDATA.
                ReadOnlySpan<char> contentSpan = currentNode.InnerText.AsSpan().Trim();

                // Инлайн-очистка тегов блоков.
                if (contentSpan.StartsWith("<![CDATA[") && contentSpan.EndsWith("]]>"))
                {
                    // Strips the 9-character "<![CDATA[" prefix and the 3-character "]]>" suffix.
                    contentSpan = contentSpan[9..^3].Trim();
                }

                // Проверка конверта <></>.
                if (contentSpan.StartsWith("<") && contentSpan.EndsWith(">"))
                {
                    // Malformed markup makes the InnerXml assignment throw XmlException, which is
                    // passed on to the caller.
                    var fragment = ThrowOrParseFragment(ownerDoc, contentSpan.ToString());

                    if (fragment != null)
                    {
                        // Отключаем стары данный и присоединяем новый лес XML.
                        while (currentNode.FirstChild != null) currentNode.RemoveChild(currentNode.FirstChild);

                        if (fragment.FirstChild?.NodeType == XmlNodeType.XmlDeclaration)
                        {
                            // A declaration inside an element would make the document invalid, so
                            // it is dropped.
                            fragment.RemoveChild(fragment.FirstChild);
                        }

                        currentNode.AppendChild(fragment);

                        isChanged = true;
                        // Only children produced by parsing count one level deeper, which bounds
                        // repeated unwrapping at ten levels.
                        effectiveCdataLevel = currentCdataDepth + 1;
                    }
                }
            }

            // Count is read on each pass, so nodes appended above are visited as well.
            for (var i = 0; i < currentNode.ChildNodes.Count; i++)
            {
                NormalizeNodeAndChildren(currentNode.ChildNodes[i], ownerDoc, ref isChanged, effectiveCdataLevel);
            }
        }

        private static XmlDocumentFragment ThrowOrParseFragment(XmlDocument ownerDoc, string xmlText)
        {
            var fragment = ownerDoc.CreateDocumentFragment();
            fragment.InnerXml = xmlText;

            return fragment.HasChildNodes ? fragment : null;
        }
    }
}
