# Installiert den NuGet-Paketanbieter; view_Setting_PS.installNuget starts this script elevated
# from C:\Data\Office365Checker\PS\, where MainWindow.AppStart puts it.
Install-PackageProvider -Name NuGet -MinimumVersion 2.8.5.201 -Force -Scope AllUsers
