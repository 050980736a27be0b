CREATE DATABASE IF NOT EXISTS dashboard;
CREATE USER IF NOT EXISTS 'dashboard'@'127.0.0.1' IDENTIFIED BY 'dashboard';
CREATE USER IF NOT EXISTS 'dashboard'@'localhost' IDENTIFIED BY 'dashboard';
GRANT ALL ON dashboard.* TO 'dashboard'@'127.0.0.1';
GRANT ALL ON dashboard.* TO 'dashboard'@'localhost';
GRANT ALL ON dashboard_tests.* TO 'dashboard'@'127.0.0.1';
GRANT ALL ON dashboard_tests.* TO 'dashboard'@'localhost';
