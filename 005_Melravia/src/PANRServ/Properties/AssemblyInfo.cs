// log4net reads its <log4net> section (the FileLogger and ConsoleLogger that LogUtil asks for)
// from PANRServ.exe.config.
[assembly: log4net.Config.XmlConfigurator(Watch = true)]
