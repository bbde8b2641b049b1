Attribute VB_Name = "Main"
Option Explicit

Sub Main()
    Debug.Print "App"
End Sub
