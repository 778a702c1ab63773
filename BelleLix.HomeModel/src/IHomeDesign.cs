/*
 * Contract for a design document. It exposes the World tree it holds, saves and loads that design
 * through a file path, and reports property changes.
 */
using System.Windows.Media.Media3D;
using System.Windows;
using System.Runtime.Serialization.Formatters.Binary;
using System.ComponentModel;

namespace BelleLix.HomeModel
{
    public interface IHomeDesign : INotifyPropertyChanged
    {
        World World
        {
            get;
            set;
        }

        /// <summary>
        ///  保存设计文件
        /// </summary>
        /// <param name="path"></param>
        void FileSave(string path);

        /// <summary>
        /// 加载设计文件
        /// </summary>
        /// <param name="path"></param>
        void FileLoad(string path);
    }
}
