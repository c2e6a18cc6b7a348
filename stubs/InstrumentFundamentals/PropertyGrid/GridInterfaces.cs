// Stand-in of the host framework: list and import/export interfaces the extended property grid talks to.
using System;

namespace torneTec.Visualization.PropertyGrid
{
    public interface IPropertyGridBaseList
    {
        int Count { get; }
        Type ListItemType { get; }
        object Item(int index);
    }

    public interface IProvideAdd
    {
        void Add();
    }

    public interface IProvideRemove
    {
        void Remove(int index);
    }

    public interface IPropertyGridSortableList
    {
        void MoveDown(int itemIndex);
        void MoveTo(int itemIndexFrom, int itemIndexTo);
        void MoveUp(int itemIndex);
    }

    public interface INotifyListChanged
    {
        event EventHandler ListChanged;
    }

    public interface IImportExportProvider
    {
        string DefaultFileName { get; }
        string Description { get; }
        string FileFormat { get; }
        void Export(string path);
        void Import(string path);
    }
}
