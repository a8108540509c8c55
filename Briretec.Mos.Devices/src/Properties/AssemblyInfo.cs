using System.Runtime.CompilerServices;
using Briretec.Common.Utils;

// The device runtimes read this part's internal resource strings (Briretec.Mos.Devices.Properties.Resources);
// every Briretec assembly carries the same public key.
[assembly: InternalsVisibleTo("Briretec.Mos.Devices.Runtime, PublicKey=" + BriretecUtils.BRIRETEC_HEX_PUBLIC_KEY)]
