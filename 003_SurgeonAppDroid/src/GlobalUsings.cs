// Names that two imported namespaces declare alike: the app's code means these.
global using ViewModelLocator = SurgeonApp.Droid.ViewModels.ViewModelLocator;
global using Images = SurgeonApp.Droid.Helpers.Images;
global using Result = Android.App.Result;
