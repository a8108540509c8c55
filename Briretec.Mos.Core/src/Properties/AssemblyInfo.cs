using System.Runtime.CompilerServices;
using Briretec.Common.Utils;

// The parts that read Core's internal resource strings (Briretec.Mos.Core.Properties.Resources);
// every Briretec assembly carries the same public key.
[assembly: InternalsVisibleTo("Briretec.Mos.Devices, PublicKey=" + BriretecUtils.BRIRETEC_HEX_PUBLIC_KEY)]
[assembly: InternalsVisibleTo("Briretec.Mos.Devices.Runtime, PublicKey=" + BriretecUtils.BRIRETEC_HEX_PUBLIC_KEY)]
[assembly: InternalsVisibleTo("Briretec.Mos.Client, PublicKey=" + BriretecUtils.BRIRETEC_HEX_PUBLIC_KEY)]
[assembly: InternalsVisibleTo("Briretec.Mos.Core.Runtime, PublicKey=" + BriretecUtils.BRIRETEC_HEX_PUBLIC_KEY)]
[assembly: InternalsVisibleTo("Briretec.Mos.Server, PublicKey=" + BriretecUtils.BRIRETEC_HEX_PUBLIC_KEY)]
[assembly: InternalsVisibleTo("Briretec.Mos.Stores, PublicKey=" + BriretecUtils.BRIRETEC_HEX_PUBLIC_KEY)]
// The tests derive their contexts from MonContext, with a change tracker of their own.
[assembly: InternalsVisibleTo("Briretec.Mos.Tests, PublicKey=" + BriretecUtils.BRIRETEC_HEX_PUBLIC_KEY)]
