// Scripts name Dbase as Lib.Dbase and the reply helpers as Server.RpcResponseUtil, and use
// SingleInstance with no using of Swift (ExpectDlg, ExpectItem, DlgLogin).
global using Lib = Swift.Lib;
global using Server = Swift.Server;
global using Swift;
