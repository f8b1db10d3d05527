#region Using Directives

using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

#endregion

//—————————————————————————————————————
/// <summary>
// アセンブリに関する情報。
/// </summary>
[assembly: AssemblyTitle( "SEACD" )]

//—————————————————————————————————————
/// <summary>
// 著作権に関する情報（バージョン情報とスプラッシュに表示）。
/// </summary>
[assembly: AssemblyCopyright( "Copyright © Belnedex System Planning" )]

//—————————————————————————————————————
/// <summary>
// COM ライブラリからこのアセンブリ内の型を参照する必要がある場合に、
// それらの型に対して ComVisible=false を設定します。
/// </summary>
[assembly: ComVisible( false )]

/// <summary>
// 簡単なバージョン管理用に、AssemblyVersion で指定した
// アセンブリのバージョンの末尾 2 桁は "0" にすること
/// </summary>
[assembly: AssemblyVersion( "2.0.570.0" )]
