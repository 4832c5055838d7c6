// Namespaces of the RIS client that r2SmControl imports but takes no type from here.
namespace Velneto.RISr2.r2Common.VolumeControl { }
namespace Velneto.RISr2.r2Common.XmlFile { }
namespace Velneto.RISr2.r2Common.MethodList { }
namespace Velneto.RISr2.r2Common.Server { }
namespace Velneto.RISr2.Lib.GenericUtilities { }
namespace Velneto.RISr2.Lib.util { }
namespace Velneto.RISr2.Lib.MethodList { }
namespace Velneto.RISr2.Lib.Diagnostics { }
namespace Velneto.RISr2.Lib.Reporting { }
namespace Velneto.RISr2.Lib.Exceptions { }
namespace Velneto.RISr2.Lib.ImageFormat { }
namespace WordProxy { }
