using System;
using System.Collections.Generic;
using System.Linq;

using Briretec.Mos.Core.Stores.Runtime;
using Briretec.Mos.Stores.Runtime.Influx.Driver.LP;

namespace Briretec.Mos.Stores.Runtime.Influx
{
  /// <summary>
  /// Represents cache metadata to detect when an Influx Store Dispatcher needs to be rebuilt for changes in provider tags.
  /// </summary>
  /// <seealso cref="Briretec.Mos.Core.Stores.Runtime.MonTSSControllerKey" />
  public sealed class MonInfluxStoreDispatcherMetadata : MonTSSControllerKey
  {
    /// <summary>
    /// The storage for provider tags.
    /// </summary>
    private readonly MonInfluxLpTag[] _tags;

    /// <summary>
    /// Initializes a new instance of the <see cref="MonInfluxStoreDispatcherMetadata"/> class.
    /// </summary>
    /// <param name="tags">The tags.</param>
    public MonInfluxStoreDispatcherMetadata(IEnumerable<MonInfluxLpTag> tags)
    {
      // Copying to an array fixes the tag set at construction, so later changes to the source
      // sequence do not alter this key. A null input becomes an empty array, so Tags is never
      // null.
      MonInfluxLpTag[] tmpTags = tags?.ToArray();
      if (tmpTags == null)
      {
        tmpTags = Array.Empty<MonInfluxLpTag>();
      }

      this._tags = tmpTags;
    }

    /// <summary>
    /// Gets the tags.
    /// </summary>
    /// <value>The tags.</value>
    public MonInfluxLpTag[] Tags => this._tags;
  }
}
